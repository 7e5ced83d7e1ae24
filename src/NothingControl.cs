/*
 * An IControl whose callbacks are all empty, so using it has no effect.
 */
using UnityEngine;

public class NothingControl : IControl
{
    public void OnEnter()
    { 
    }

    public void onExit()
    { 
    }

    public void OnFixedUpdate()
    {
    }

    public void OnUse()
    {
    }
}
