/*
 * Resets the application to a fresh scene. It clears the command history, destroys all objects and
 * placemarks, then rebuilds either an empty editing world with people or the debug view scene,
 * depending on edit mode. Finally it stops camera flight and unpauses the camera. Undo does
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    class CmdResetDebugScene : BaseCommand
    {
        public CmdResetDebugScene()
        {
        }

        public override void Execute()
        {
            CommandManager.Instance.Clear();
            ObjectManager.Instance.DestroyAllObjects();
            if (PlacemarkManager.Instance.PlacemarkDict.Count != 0)
            {
                // The keys are copied into a list first, so the dictionary is not being enumerated
                // while placemarks are destroyed.
                List<string> keys = new List<string>();
                foreach (string key in PlacemarkManager.Instance.PlacemarkDict.Keys)
                {
                    keys.Add(key);
                }
                for (int i = 0; i < keys.Count; ++i)
                {
                    PlacemarkManager.Instance.DestroyPlacemar(keys[i]);
                }
            }

            if (BaseApp.Instance.IsEditing)
            {
                // The cast relies on the app instance being an EditApp whenever IsEditing is true,
                // and a ViewApp otherwise.
                EditApp app = (EditApp)BaseApp.Instance;
                app.CreateEmptyWorld();
                app.CreatePeople();
            }
            else
            {
                ViewApp app = (ViewApp)BaseApp.Instance;
                app.LoadDebugScene();
            }
            OrbitCamera.Instance.StopFlying();
            // Only a paused camera is unpaused, which leaves an already running camera untouched.
            if (OrbitCamera.Instance.Pause)
            {
                OrbitCamera.Instance.Pause = false;
            }
        }

        public override void UnExecute()
        {
        }
    }
} 
