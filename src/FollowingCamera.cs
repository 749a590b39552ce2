using UnityEngine;

public class FollowingCamera : MonoBehaviour
{
    private static FollowingCamera instance;

    public static FollowingCamera Instance { get { return instance; } }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        GetComponent<Camera>().orthographicSize = Values.Instance.InitialCameraSize;
    }

    private void LateUpdate()
    {
        Follow();
    }

    /// <summary>Centres the camera on the player at once.</summary>
    public void Follow()
    {
        Vector3 pos = GameManager.Instance.playerCharacter.position;
        pos.z = transform.position.z;
        transform.position = pos;
    }

    /// <summary>True when p lies in the view: InitialCameraSize is the half height, the screen aspect gives the half width.</summary>
    public bool IsInsideOfLOD(Vector3 p)
    {
        float halfHeight = Values.Instance.InitialCameraSize;
        float halfWidth = halfHeight * Screen.width / Screen.height;
        return Mathf.Abs(p.x - transform.position.x) <= halfWidth && Mathf.Abs(p.y - transform.position.y) <= halfHeight;
    }
}
