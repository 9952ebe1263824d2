using UnityEngine;

/// <summary>
/// Base of the scroll-list views (RequestListView).
/// </summary>
public class ContainerView : MonoBehaviour {
}
