/*
 * Maps local path slots to entries of the shared PathManager list, caching the manager on first
 * use in a static shared by every PathSystem.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FSM
{
    public class PathSystem : MonoBehaviour
    {
        public List<int> pathIndexList;

        static PathManager pm;

        public Path GetPath(int index)
        {
            if (pm == null)
            {
                pm = PathManager.Instance;
            }

            if(pathIndexList.Count <= index)
            {
                return null;
            }

            // Example: a slot holding 4 needs five or more paths in the list, else null.
            if(pm.pathList.Count <= pathIndexList[index])
            {
                return null;
            }

            return pm.pathList[pathIndexList[index]];
        }
    }
}
