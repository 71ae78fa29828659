/*
 * Handles the "ModelEventTest" event by writing only a debug log line.
 */
using UnityEngine;

namespace ETModel
{
    [Event("ModelEventTest")]
    public class ModelStartScene_Event : AEvent
    {
	    public override void Run() 
        {
            Debug.Log("Model event test ");
        }
    }
}
