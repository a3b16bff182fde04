/*
 * Runs typed JSON commands through CommandManager and keeps a newline-joined history of them in a
 * UI text, which doubles as this panel's snapshot state. Awake registers the instance with
 * SnapshotManager along with the names of four methods here. Snapshot returns the history text,
 * Recover replays it line by line, IsRecoverOk reports when replay has ended, and RecoverClear
 * wipes the history when it does not match saved data. Snapshot commands are run but kept out of
 * the history, and a history holding one is never snapshotted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Dranonor
{
public class CmdConsolePanel : MonoBehaviour
{
    public GameObject panel;
    public Text usedCmdText;
    public string curCmd;
    private List<string> usedCmds = new List<string>();
    private bool showConsole;
    private string recoverState;
    public static CmdConsolePanel Instance
    {
        get; private set;
    }
    public List<string> UsedCmds
    {
        get
        {
            return usedCmds;
        }
    }
    public bool Show
    {
        get
        {
            return showConsole;
        }
        set
        {
            showConsole = value;
            panel.SetActive(showConsole);
        }
    }
    void Awake()
    {
        Instance = this;

        // The four strings match method names on this class: Snapshot, Recover, IsRecoverOk and
        // RecoverClear.
        var module = new SnapshotModuleInput(Instance, "Snapshot", "Recover", "IsRecoverOk", "RecoverClear", null);
        SnapshotManager.Instance.RegSnapshotModule("CmdConsolePanel", module, 0);
    }
    void Start()
    {
        Show = false;
        usedCmdText.text = string.Empty;
    }
    public void OnExecuetCmd(InputField cmdInput)
    {
        string cmd = cmdInput.text;
        cmd = cmd.Trim();
        if (string.IsNullOrEmpty(cmd))
        {
            return;
        }
        // The input clears only for a non-blank command, and the command runs before the history
        // checks, so Snapshot commands still execute.
        cmdInput.text = string.Empty;
        CommandManager.Instance.RunJson(cmd);

        // Three spellings of a Snapshot command (spaced, compact and single-quoted) are matched as
        // raw text. Such a command is not recorded, so replaying the history never triggers a
        // snapshot again.
        if (cmd.IndexOf("\"cmd\": \"Snapshot\",") != -1)
        {
            return;
        }
        if (cmd.IndexOf("\"cmd\":\"Snapshot\",") != -1)
        {
            return;
        }
        if (cmd.IndexOf("'cmd':'Snapshot',") != -1)
        {
            return;
        }
        usedCmds.Add(cmd);
        // Each entry is prefixed with a newline, so the text starts with one, e.g. "\n{a}\n{b}";
        // Recover's split drops the empty first piece.
        usedCmdText.text += "\n" + cmd;
    }
    public void ClearShow()
    {
        usedCmds.Clear();
        usedCmdText.text = string.Empty;
    }
    public LitJson.JsonData Snapshot()
    {
        if (string.IsNullOrEmpty(usedCmdText.text))
        {
            return null;
        }

        if (usedCmdText.text.IndexOf("\"cmd\": \"Snapshot\",") != -1)
        {
            return null;
        }
        if (usedCmdText.text.IndexOf("\"cmd\":\"Snapshot\",") != -1)
        {
            return null;
        }
        if (usedCmdText.text.IndexOf("'cmd':'Snapshot',") != -1)
        {
            return null;
        }
        // The whole history is saved as one JSON string value.
        return new LitJson.JsonData(usedCmdText.text);
    }
    public void Recover(LitJson.JsonData data)
    {
        // recoverState becomes "ok" only after every line has been run; before the first Recover
        // it is null and IsRecoverOk returns false.
        recoverState = "recovering";
        string cmd = (string)data;
        // Replay runs only when the saved text differs from what is shown, so recovering to the
        // current state does not run the commands again.
        if (usedCmdText.text != cmd)
        {
            usedCmdText.text = cmd;
            foreach (string line in cmd.Split(new char[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                CommandManager.Instance.RunJson(line);
            }
        }
        recoverState = "ok";
    }
    public bool IsRecoverOk()
    {
        return recoverState == "ok";
    }
    public void RecoverClear(LitJson.JsonData data)
    {
        if (data == null)
        {
            ClearShow();
            return;
        }
        // With saved data, the history is cleared only when it differs from that data; null data
        // always clears it.
        if (usedCmdText.text != (string)data)
        {
            ClearShow();
        }
    }
}
}
