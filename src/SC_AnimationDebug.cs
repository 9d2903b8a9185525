/*
 * Lets the arrow keys set the Animator's integer AnimState directly, so animation states can be
 * tried by hand.
 */
using UnityEngine;

public class SC_AnimationDebug : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            print("0");
            // Up, left, down and right set 0, 1, 2 and 3, the same parameter the player controller
            // writes from its movement mode.
            GetComponent<Animator>().SetInteger("AnimState", 0);
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            GetComponent<Animator>().SetInteger("AnimState", 1);
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            GetComponent<Animator>().SetInteger("AnimState", 2);
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            GetComponent<Animator>().SetInteger("AnimState", 3);
        }
    }
}
