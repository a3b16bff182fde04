/*
 * Holds shared list indices: curIdx marks the applied entry and focusIdx the highlighted one, with
 * -1 meaning none.
 */
using UnityEngine;

namespace Dranonor
{
    public class ViewPointManager : MonoBehaviour
    {
        public static ViewPointManager Instance;

        public int curIdx = -1;
        public int focusIdx = -1;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            
        }

        void Update()
        {
            
        }
    }
}
