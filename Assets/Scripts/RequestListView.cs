/*
 * Declares RequestListView as a ContainerView subclass with no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;


public class RequestListView : ContainerView {
}
