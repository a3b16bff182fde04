/*
 * Runs a timed highlight on the object with the given id. Start executes a CmdColorFlash that
 * turns the highlight on, and a coroutine waits time seconds before turning it off with the same
 * id and colour. The component then removes itself. With an empty id it removes itself without
 * flashing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Dranonor
{
public class ColorFlash : MonoBehaviour {

    public float time = 3;

    /// <summary>
    /// color flash id
    /// </summary>
    public string id = string.Empty;

    /// <summary>
    /// color flash highlight color
    /// </summary>
    public Color color = new Color(0.8f, 0.0f, 0.0f);

    // Use this for initialization
    void Start ()
    {
        if (!string.IsNullOrEmpty(id))
        {
            CmdColorFlash colorCmd = new CmdColorFlash(id, color, true);
            colorCmd.Execute();

            StartCoroutine(EndColorFlash(time));
        }
        else
        {
            Destroy(this);
        }
    }

    IEnumerator EndColorFlash(float time)
    {
        yield return new WaitForSeconds(time);

        CmdColorFlash endColorFlash = new CmdColorFlash(id, color, false);
        endColorFlash.Execute();

        yield return new WaitForEndOfFrame();

        Destroy(this);
    }
}
}
