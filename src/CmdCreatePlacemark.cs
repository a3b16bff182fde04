/*
 * Builds placemark components from a named template in PlacemarkManager. It makes either one
 * placemark per scene object found through the ObjectCommand lookups, or a single free-standing
 * one keyed by placemarkId. FromJson fills in the template name, billboard type, axis, scale,
 * preset position and per-frame limit. Update then calls Execute on each frame while firstTime is
 * set, and reports completion once firstTime clears. CreatePanel does the work for each object and
 * registers every new placemark in PlacemarkDict and PlacemarkList, so a key that is already
 * present is skipped when Execute runs again.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Dranonor
{
    class CmdCreatePlacemark : ObjectCommand
    {
        protected string templateName;
        protected Vector3 worldSize;
        /// <summary>
        /// Used for Screen placemarks; every other type gets Vector3.up in CreatePanel.
        /// </summary>
        protected Vector3 axis = Vector3.up;
        protected string placemarkId;
        protected bool trackPos2d;
        /// <summary>
        /// Applied only to free-standing placemarks that use a 2D preset position.
        /// </summary>
        bool turnWhenNegative;
        protected Vector2 presetPos2;
        protected Vector3 presetPos3;
        protected PlacemarkType pmkType = PlacemarkType.Screen;
        protected TrackType trackType = TrackType.POINT_PARALLEL;
        protected Vector3 scale = new Vector3(0.2f, 0.2f, 0.2f);
        /// <summary>
        /// An empty key means no buffer lookup; a non-empty key replaces presetPos3 with a value
        /// read from the buffer.
        /// </summary>
        protected KeyValuePair<string, string> posFromBuffer = new KeyValuePair<string, string>(string.Empty, string.Empty);
        /// <summary>
        /// While true, Update keeps calling Execute; Execute clears it once its work is finished.
        /// </summary>
        protected bool firstTime = true;
        /// <summary>
        /// Maximum number of new placemarks per Execute call in the list case; 0 means no limit.
        /// </summary>
        protected int countPerFrame;
        public CmdCreatePlacemark()
        {
            // Cleared so that creation is driven through Update, which re-runs Execute until
            // firstTime is false.
            oneShot = false;
        }

        /// <summary>
        /// Creates and configures one placemark for placement, or a free-standing one when
        /// placement is null. It returns true only when a new placemark was added; a hidden
        /// placement, an unknown template or an existing key all return false. The key is the
        /// placement ID followed by the template name: ID "p7" with template "tip" gives "p7tip". A
        /// non-empty placemarkId replaces that key.
        /// </summary>
        bool CreatePanel(Placement placement)
        {
            var retVal = false;
            if (placement != null && !placement.IsShown)
            {
                return retVal;
            }


            if (PlacemarkManager.Instance.PlacemarkTemplate.ContainsKey(templateName))
            {
                var json = PlacemarkManager.Instance.PlacemarkTemplate[templateName];
                // All placemark components are added to the scene object named "Billboards".
                var go = GameObject.Find("Billboards");


                var id = placement != null ? placement.ID : string.Empty;
                string key = id + templateName;
                if (!string.IsNullOrEmpty(placemarkId))
                {
                    key = placemarkId;
                }
                if (!PlacemarkManager.Instance.PlacemarkDict.ContainsKey(key))
                {
                    Placemark placemark = null;
                    // A free-standing placemark is a plain Placemark; one attached to a placement
                    // is a MonitorShower.
                    if (placement == null)
                    {
                        placemark = go.AddComponent<Placemark>();
                    }
                    else
                    {
                        placemark = go.AddComponent<MonitorShower>();
                    }
                    placemark.PlacemarkId = key;
                    // Registering the key here is what makes later calls, including re-runs from
                    // Update, skip this placement.
                    PlacemarkManager.Instance.PlacemarkDict.Add(key, placemark);
                    PlacemarkManager.Instance.PlacemarkList.Add(placemark);
                    placemark.SetJson(json);
                    if (placement != null)
                    {
                        placemark.SetParent(placement);
                        placemark.SetHost(placement);
                    }
                    else
                    {
                        // The buffered value is cast to Vector3 and overrides the JSON "presetPos"
                        // each time a free-standing placemark is created.
                        if(posFromBuffer.Key != string.Empty)
                        {
                            presetPos3 = (Vector3) GetFromBuffer(posFromBuffer);
                        }
                        // trackPos2d is set by FromJson when "presetPos" holds exactly two
                        // numbers.
                        if (trackPos2d)
                        {
                            placemark.SetPresetPos2d(presetPos2);
                            placemark.SetTurnWhenNegative(turnWhenNegative);
                        }
                        else
                        {
                            placemark.SetPresetPos(presetPos3);
                        }
                    }

                    // Only Screen placemarks follow the main camera and take the track type and
                    // scale. SetAxis is then called again below for every type: with axis for
                    // Screen, and with Vector3.up otherwise.
                    if (pmkType == PlacemarkType.Screen)
                    {
                        placemark.SetTrackObject(Camera.main.gameObject);
                        placemark.SetTrackType(trackType);
                        placemark.SetAxis(axis);
                        placemark.SetScale(scale);
                    }
                    placemark.SetAxis(pmkType == PlacemarkType.Screen ? axis : Vector3.up);

                    placemark.SetBillboardType(pmkType);

                    // Build runs last, after the template JSON, the parent and host or the preset
                    // position, the tracking settings and the billboard type have all been set.
                    placemark.Build();

                    retVal = true;
                }
            }
            return retVal;
        }

        public override void Execute()
        {
            // A single target that is found but hidden ends the command for good, because
            // firstTime is cleared without anything being created.
            var bo = FindObject();
            if (bo != null && !bo.IsShown)
            {
                firstTime = false;
                return;
            }

            if (bo != null)
            {
                CreatePanel((Placement) bo);
            }
            else if (!string.IsNullOrEmpty(placemarkId))
            {
                CreatePanel(null);
            }
            else
            {
                // Otherwise every object that FindObjects returns is given a placemark.
                var arr = FindObjects();
                if (arr == null) return;
                // count starts at 1 and rises only when a placemark is created. With countPerFrame
                // 3, the loop returns once three have been made and leaves firstTime true. The
                // next Update resumes the loop, and objects already in PlacemarkDict return false
                // without counting.
                var count = 1;
                for (var i = 0; i < arr.Count; i++)
                {
                    if(count > countPerFrame && countPerFrame !=0)
                    {
                        return;
                    }
                    if (arr[i] != null)
                    {
                        var result = CreatePanel((Placement)arr[i]);
                        if (result)
                        {
                            count++;
                        }
                    }
                }
            }
            // Reached only when all targets have been handled, so Update reports the command as
            // done from then on.
            firstTime = false;
        }

        public override void UnExecute()
        {
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            if (jsonData.ContainsKey("templateName"))
            {
                templateName = jsonData["templateName"].ToString();
            }

            // Values other than "Plane" and "Screen" leave pmkType unchanged, which is Screen by
            // default.
            if (jsonData.ContainsKey("type"))
            {
                var t = jsonData["type"].ToString();
                if (t.Equals("Plane"))
                {
                    pmkType = PlacemarkType.Plane;
                }
                else if (t.Equals("Screen"))
                {
                    pmkType = PlacemarkType.Screen;
                }
            }

            if (jsonData.ContainsKey("worldSize"))
            {
                var arr = jsonData["worldSize"];
                // Each component is parsed with float.Parse, which throws on text that is not a
                // number.
                worldSize = new Vector3(float.Parse(arr[0].ToString()), float.Parse(arr[1].ToString()),
                    float.Parse(arr[2].ToString()));
            }

            // Both "track" and "axis" set axis; "axis" is read later, so it wins when both are
            // present.
            if (jsonData.ContainsKey("track"))
            {
                var arr = jsonData["track"];
                axis = new Vector3(float.Parse(arr[0].ToString()), float.Parse(arr[1].ToString()),
                    float.Parse(arr[2].ToString()));
            }

            if (jsonData.ContainsKey("axis"))
            {
                var arr = jsonData["axis"];
                axis = new Vector3(float.Parse(arr[0].ToString()), float.Parse(arr[1].ToString()),
                    float.Parse(arr[2].ToString()));
            }

            if (jsonData.ContainsKey("scale"))
            {
                var arr = jsonData["scale"];
                scale = new Vector3(float.Parse(arr[0].ToString()), float.Parse(arr[1].ToString()),
                    float.Parse(arr[2].ToString()));
            }
            
            if (jsonData.ContainsKey("placemarkId"))
            {
                placemarkId = jsonData["placemarkId"].ToString();
            }

            if (jsonData.ContainsKey("presetPos"))
            {
                var arr = jsonData["presetPos"];
                // Two numbers select 2D tracking; any other count is read as three numbers for a
                // 3D position.
                if (arr.Count == 2)
                {
                    // The two-component Vector3 is implicitly converted to a Vector2, which drops
                    // its zero z.
                    presetPos2 = new Vector3(float.Parse(arr[0].ToString()), float.Parse(arr[1].ToString()));
                    trackPos2d = true;
                }
                else
                {
                    presetPos3 = new Vector3(float.Parse(arr[0].ToString()), float.Parse(arr[1].ToString()), float.Parse(arr[2].ToString()));
                    trackPos2d = false;
                }
            }
            if (jsonData.ContainsKey("countPerFrame"))
            {
                // On text that is not a number, TryParse sets countPerFrame to 0, which means no
                // limit.
                int.TryParse(jsonData["countPerFrame"].ToString(), out countPerFrame);
            }

            if (jsonData.ContainsKey("posFromBuffer"))
            {
                var key = string.Empty;
                var value = string.Empty;
                // Only the last key/value pair of the object is kept. An empty object leaves both
                // parts empty, which turns the buffer lookup off.
                foreach (var o in jsonData["posFromBuffer"].Inst_Object)
                {
                    key = o.Key.ToString();
                    value = o.Value.ToString();
                }
                posFromBuffer = new KeyValuePair<string, string>(key, value);
            }
            if (jsonData.ContainsKey("turnWhenNegative"))
            {
                // On text that is not a boolean, TryParse sets turnWhenNegative to false.
                bool.TryParse(jsonData["turnWhenNegative"].ToString(), out turnWhenNegative);
            }
        }

        /// <summary>
        /// Returns false while work remains and true once firstTime has been cleared. The first
        /// call, and any call after a per-frame cut-off, runs Execute again.
        /// </summary>
        public override bool Update()
        {
            if (firstTime)
            {
                Execute();
                return false;
            }

            return true;
        }
    }
}
