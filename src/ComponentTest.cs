using UnityEngine;
using Dranonor;

namespace Dranonor
{
    public class ComponentTest : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            // Created at runtime, so this object needs no prebuilt CatalogPanel.
            gameObject.AddComponent<CatalogPanel>();
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
