/*
 * Plays the "feji1201" state when a click's raycast hits the object carrying the Animator that
 * Start finds by child name.
 */
using UnityEngine;

namespace HotFix_Project.MyProject.CustomMade
{
    internal class CityTest : HotFixMono
    {
        public Animator anim;

        void Start()
        {
            anim = TransformHelper.FindChildByName(this.transform, "fei ji 1201").GetComponent<Animator>();
        }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
                // The ray reaches 100 units. Only the exact GameObject holding the Animator
                // counts, not its children.
                if (Physics.Raycast(r, out RaycastHit hit, 100))
                {
                    if (hit.collider.gameObject == anim.gameObject)
                    {
                        anim.Play("feji1201");
                    }
                }
            }
        }
    }
}
