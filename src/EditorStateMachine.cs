/*
 * Keeps editor states on a stack, reachable through the static Instance that Awake sets. Only the
 * top state is enabled, so only it receives Update. SetState ends every state and starts the new
 * one alone; PushState pauses the top and starts a new state over it; PopState ends the top and
 * resumes the one beneath. The public fields hold the level, databases and visualizer that the
 * states share.
 */
using System.Collections.Generic;
using UnityEngine;

public class EditorStateMachine : MonoBehaviour
{
    static EditorStateMachine instance = null;
    public static EditorStateMachine Instance { get { return instance; } }

    public LevelVisualizer levelVisualizer;
    public Level level;
    public LevelStyleDB styleDB;
    public LevelThemeDB themeDB;
    public DebugGUI debugGUI;
    public bool useVirtualJoystickInput;

    public EditorState CurrentState { get { return states.Count == 0 ? null : states.Peek(); } }
    Stack<EditorState> states = new Stack<EditorState>();

    public bool debugTextOnCharacters = true;
    public bool enemiesCanSee = true;
    public bool showDebugGUI = true;

    void Awake()
    {
        instance = this;
    }

    public void SetState(EditorState newState)
    {
        if (CurrentState != null)
        {
            EditorState top = states.Pop();
            top.End();
            top.enabled = false;
        }
        // Enumerating a stack runs from top to bottom, so the remaining states end in that order.
        foreach (EditorState state in states)
        {
            state.End();
            state.enabled = false;
        }
        states.Clear();

        states.Push(newState);

        newState.Begin();
        newState.enabled = true;
    }

    public void PushState(EditorState newState)
    {
        if (CurrentState != null)
        {
            CurrentState.Pause();
            CurrentState.enabled = false;
        }

        states.Push(newState);

        newState.Begin();
        newState.enabled = true;
    }

    public void PopState()
    {
        // The bottom state is never popped: with one state the call only logs an error. For
        // [Editing, Message], Message ends and Editing.Resume runs.
        if (states.Count < 2)
        {
            Debug.LogError("PopState called, but not enough states on stack to pop");
            return;
        }

        // end prev 
        EditorState state = states.Pop();
        state.End();
        state.enabled = false;

        // resume top
        CurrentState.Resume();
        CurrentState.enabled = true;
    }
}
