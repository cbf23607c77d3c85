/*
 * Each frame, stretches the line renderer between the two linked transforms and moves this object
 * up by 3 units per second.
 */
using UnityEngine;

public class Lightning : MonoBehaviour
{
    public LineRenderer lineRenderer;
    public Transform startTransform;
    public Transform endTransform;
    Vector3 pos;

    Vector3[] linkPos = new Vector3[2];
    void Update()
    {       
        linkPos[0] = startTransform.position;
        linkPos[1] = endTransform.position;
        lineRenderer.SetPositions(linkPos);
        pos = transform.position;
        pos.y += Time.deltaTime * 3;
        transform.position = pos;
    }
}
