/*
 * Scene-wide holder of the shared path list; each Awake stores its instance in the static
 * Instance, so the last one awakened wins.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FSM
{
    public class PathManager : MonoBehaviour
    {
        static PathManager instance;
        public static PathManager Instance
        {
            set { instance = value; }
            get { return instance; }
        }

        public List<Path> pathList = new List<Path>();

        void Awake()
        {
            PathManager.Instance = this;
        }
    }

}
