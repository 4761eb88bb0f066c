/*
 * Shows or hides the star and purple background layers. The fx flag set with them keeps the
 * BackGroundMove coroutine scrolling the two star layers each frame.
 */
using UnityEngine;
using System.Collections;

public class BackGroundSpriteMove : MonoBehaviour
{
    public GameObject star_1;
    public GameObject star_2;
    public GameObject purpe;
    public Animation anim;


    private bool fx;

	public void Refresh(bool show)
	{
		fx = show;
		star_1.SetActive(show);
		star_2.SetActive(show);
		purpe.SetActive(show);
	}

    private IEnumerator BackGroundMove()
    {
        // fx is read on each pass, so Refresh(false) ends the loop at the next frame.
        for (; fx;)
        {
            Vector3 vec = new Vector3(-500, 0, 0);

            SubBackGroundMove(star_1, vec, 0.05f);
            SubBackGroundMove(star_2, vec, 0.1f);

            yield return 0;
        }
    }

    private void SubBackGroundMove(GameObject vecObj, Vector3 vecFinal, float speed)
    {
        Vector3 vecDir = vecFinal - vecObj.transform.localPosition;
        // Each frame moves a share of the remaining distance, so motion slows near -500; star_2,
        // with twice the speed, moves twice as fast.
        vecObj.transform.localPosition += vecDir * GameTimer.smoothDeltaTime * speed;

        // Within 200 units of the target, that is past -300 on x, the layer jumps back to zero and
        // the scroll repeats.
        if (Vector3.Distance(vecObj.transform.localPosition, vecFinal) <= 200)
        {
            vecObj.transform.localPosition = Vector3.zero;
        }
    }
}
