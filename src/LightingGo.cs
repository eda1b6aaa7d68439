/*
 * Redraws a jagged lightning line from start to end in LateUpdate by recursive midpoint
 * displacement, writing every point into the LineRenderer.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightingGo : MonoBehaviour
{
    public LineRenderer _lineRender;
    public Transform start;
    public Transform end;
    public Transform[] postions;
    public float yOffset;

    public float detail = 1f;
    public float displacement = 15f;
    private List<Vector3> _linePosList;
	// Use this for initialization
	void Start () {
        _linePosList = new List<Vector3>();
	}
	// Update is called once per frame
	void Update () {
	}
    void LateUpdate() {
        _linePosList.Clear();
        // With no start transform the line begins at the world origin; end must always be set.
        Vector3 startPos = Vector3.zero;
        Vector3 destPos = Vector3.zero;
        if(start!=null)
        {
            startPos = start.position;
        }
        destPos = end.position;
        CollectLinPos(startPos,destPos,displacement);

        // CollectLinPos adds only each segment's start point, so the destination is appended last.
        _linePosList.Add(destPos);

        _lineRender.numPositions = _linePosList.Count;
        for (int i = 0; i < _linePosList.Count; i++ )
        {
            _lineRender.SetPosition(i, _linePosList[i]);
        }
    }

    void CollectLinPos(Vector3 startPos, Vector3 destPos, float displace)
    {
        // displace halves on every split until it falls below detail. With 15 and 1: 15, 7.5,
        // 3.75, 1.875, 0.9375, giving 16 segments and 17 line positions.
        if (displace < detail)
        {
            _linePosList.Add(startPos);
        }
        else
        {
            float midX = (startPos.x + destPos.x) / 2f;
            float midY = (startPos.y + destPos.y) / 2f;
            float midZ = (startPos.z + destPos.z) / 2f;

            // add a random offset to the midpoint
            midX += (float)(Random.value - 0.5) * displace;
            midY += (float)(Random.value - 0.5) * displace;
            midZ += (float)(Random.value - 0.5) * displace;

            Vector3 midPos = new Vector3(midX, midY, midZ);
            CollectLinPos(startPos, midPos, displace / 2f);
            CollectLinPos(midPos, destPos, displace / 2f);
        }
    }
}
