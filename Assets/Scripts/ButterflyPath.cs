/*
 * Caches the Spline component on this object and holds start and end transforms.
 */
using UnityEngine;

public class ButterflyPath : MonoBehaviour
{

    public Transform m_Start;
    public Transform m_End;

    private Spline m_Spline;

    // Use this for initialization
    void Start()
    {
        m_Spline = GetComponent<Spline>();
    }

}
