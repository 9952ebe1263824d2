/*
 * Runs a mode where earned tiles fill one color order and feed a character. SetTarget configures
 * and shows the order, WillBeEarn and OnTileEarn route matching tiles, and a completed order is
 * hidden and reported to the character.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class CheshireMode : MonoBehaviour
{
    int[] m_OrderType = null;
    int m_OrderQuantity = 0;

    [SerializeField] public CheshireOrder m_Order;
    [SerializeField] public Transform m_OrdersTaget;
    [SerializeField] public Cheshire m_Cheshire;
    [SerializeField] public GameObject m_Dishes;

    void Start() {
    }

	void Update() {
	}

    /// <summary>
    /// The order is always set up with TileType.COLOR, whatever tiles the caller has in mind.
    /// </summary>
    public void SetTarget(int[] orderType, int orderQuantity) {
        m_OrderType = orderType;
        m_OrderQuantity = orderQuantity;

        m_Order.SetOrder(TileType.COLOR, m_OrderType, m_OrderQuantity);
        m_Order.gameObject.SetActive(true);
        m_Dishes.SetActive(true);
    }

    public bool IsCompleted() {
        bool result = true;
        
        // check if all order completed
        if (m_Order.IsCompleted() == false)
            result = false;

        return result;
    }

    public void Enable() {
        gameObject.SetActive(true);
        m_Cheshire.Reset();
    }

    public void Disable() {
        gameObject.SetActive(false);
    }

    public bool OnTileEarn(TileType type, int color) {
        bool res = false;
        
        // Only a tile the order accepts feeds the character and yields true.
        if(m_Order.Take(type, color)) {
            m_Cheshire.Feed();
            res = true;
        }

        // Completion is checked on every earn, including tiles the order did not take.
        if(m_Order.IsCompleted()) {
            m_Order.Disappear();
            m_Cheshire.FinishOrder();
        }

        return res;
    }

    public bool WillBeEarn(TileType type, int color, ref Vector3 targetPos) {
        bool res = false;
        
        if(m_Order.WillTake(type, color)) {
            // The position is one unit toward negative z, so (2,3,0) becomes (2,3,-1). If the
            // order won't take the tile, targetPos is left unchanged.
            targetPos = m_OrdersTaget.position + new Vector3(0,0,-1);
            return true;
        }

        return res;
    }

    /// <summary>
    /// The id is not used, and any finished order animation exits the mode.
    /// </summary>
    public void OnOrderEndFinishAnim(int id) {
		GameManager.Instance.MissionMgrInstance.ExitCheshrieMode ();
    }

	public void RunOutOfMoves(){
	}
}
