/*
 * Moves this object to a 2D point and keeps its current z.
 */
using UnityEngine;

public class MapCamera : MonoBehaviour
{
    public void SetPosition(Vector2 position)
    {
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }
}
