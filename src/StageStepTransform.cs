/*
 * Unity component that stores an Inspector-editable list of steps, each with an index, position
 * and scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageStepTransform : MonoBehaviour
{
    public List<TransSteps> transStepsList = new List<TransSteps>();
    /// <summary>
    /// Serializable lets Unity save these entries and show them in the Inspector list.
    /// </summary>
    [System.Serializable]
    public class TransSteps
    {
        public int index;
        public Vector3 position;
        public Vector3 scale;
    }

}
