/*
 * Back command for a command stack held by its manager. Do pops the newest command, records it in
 * the history and undoes it. When the stack is empty, Do instead asks to quit if the current scene
 * is a garage, and otherwise loads NetworkChecker.sceneToLoad. A press-down runs Do, and Clone
 * builds a fresh PopLastCommand under a shared commandsRoot object. Debug logging happens only
 * when the Manager is not in Release mode.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class PopLastCommand : Command
{
    public override void Do()
    {
        if (!Manager.Instance.Release)
        {
            Debug.Log("PopLastCommand Do started");
        }
        // Unity's bool conversion also treats a destroyed manager as absent, so Do stops here in
        // that case as well.
        if (!this.manager)
        {
            return;
        }
        if (this.manager.GetStackCommandsCount() == 0)
        {
            if (NetworkChecker.IsGarage(Application.loadedLevelName))
            {
                this.manager.AskForQuit();
            }
            else
            {
                Application.LoadLevel(NetworkChecker.sceneToLoad);
            }
        }
        else
        {
            if (!Manager.Instance.Release)
            {
                Debug.Log("Manager value is " + this.manager);
            }
            if (!Manager.Instance.Release)
            {
                Debug.Log("ManagerCount is : " + this.manager.GetStackCommandsCount());
            }
            Command command = this.manager.PopLastCommand();
            this.manager.AddCommandToHistory(command);
            command.UnDo();
            if (!Manager.Instance.Release)
            {
                Debug.Log("PopLastCommand Do Finished");
            }
        }
    }
    /// <summary>
    /// UnDo and the On* hooks are empty, so undoing this command itself changes nothing.
    /// </summary>
    public override void UnDo()
    {
    }
    public override void OnDone()
    {
    }
    public override void OnUndoDone()
    {
    }
    public override void _OnLevelWasLoaded()
    {
    }
    public override Command Clone()
    {
        // Reuses the scene's CommandsRoot, or creates one named "commandsRoot", so that all clones
        // share one parent.
        CommandsRoot commandsRoot = UnityEngine.Object.FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
        if (commandsRoot == null)
        {
            commandsRoot = (new GameObject
            {
                name = "commandsRoot"
            }.AddComponent<CommandsRoot>());
        }
        GameObject gameObject = new GameObject();
        gameObject.name = "commandClone";
        gameObject.transform.parent = commandsRoot.transform;
        PopLastCommand popLastCommand = gameObject.AddComponent<PopLastCommand>();
        popLastCommand.CloneBaseFrom(this);
        return popLastCommand;
    }
    private void OnPress(bool isPressed)
    {
        if (!Manager.Instance.Release)
        {
            Debug.Log("PopLastCommand Do OnPress : is presses == " + isPressed);
        }
        // Only press-down acts; the release call with false is ignored.
        if (isPressed)
        {
            if (!Manager.Instance.Release)
            {
                Debug.Log("PopLastCommand Do is pressed");
            }
            this.Do();
        }
    }
    private void OnLevelWasLoaded()
    {
        // On iPhone, after a garage scene loads with an empty stack, every UITextureDynamic under
        // this object is disabled. Apart from the platform check, this is the same condition under
        // which Do asks to quit.
        if (this.manager && Application.platform == RuntimePlatform.IPhonePlayer && this.manager.GetStackCommandsCount() == 0 && NetworkChecker.IsGarage(Application.loadedLevelName))
        {
            UITextureDynamic[] componentsInChildren = base.GetComponentsInChildren<UITextureDynamic>();
            UITextureDynamic[] array = componentsInChildren;
            for (int i = 0; i < array.Length; i++)
            {
                UITextureDynamic uITextureDynamic = array[i];
                uITextureDynamic.enabled = false;
            }
        }
    }
}
