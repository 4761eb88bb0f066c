/*
 * Sums movement requested during a frame and applies it once in LateUpdate, through the
 * CharacterController when present so collisions apply, otherwise by shifting the local position.
 */
using UnityEngine;

public class MovableObject : MonoBehaviour {

    private CharacterController con = null;
    private NavMeshAgent agent = null;
    Vector3 translate = Vector3.zero;

    void Awake()
    {
        con = GetComponent<CharacterController>();
    }

    public void SetTranslatePos(Vector3 pos)
    {
        transform.localPosition = pos;
    }

    public void MovePosition(Vector3 pos)
    {
        translate += pos;
    }

    void LateUpdate()
    {
        if (con != null)
        {
            con.Move(translate);
        }
        else
        {
            transform.localPosition += translate;
        }
        // Reset so each request moves only once.
        translate = Vector3.zero;
    }
}
