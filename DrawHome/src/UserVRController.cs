using UnityEngine;

/// <summary>
/// Panorama viewer of a saved VR render (on prefab "UserVR/Panoramic"):
/// dragging turns the view, Escape closes it with its skybox and brings the UI back.
/// </summary>
public class UserVRController : MonoBehaviour
{
    public GameObject Sky;
    public float Speed = 0.2f;
    Vector3 OldMousePosition;
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            OldMousePosition = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {
            Vector3 offset = Input.mousePosition - OldMousePosition;
            OldMousePosition = Input.mousePosition;
            transform.rotation = Quaternion.Euler(transform.eulerAngles.x - offset.y * Speed, transform.eulerAngles.y + offset.x * Speed, 0);
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Destroy(Sky);
            Destroy(gameObject);
            MenuController.Init.UICanvas.gameObject.SetActive(true);
            MenuController.Init.UICanvas.worldCamera.gameObject.SetActive(true);
        }
    }
}
