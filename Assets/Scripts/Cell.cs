/*
 * A board cell holds a ground type, an optional tile and an optional upper tile such as a wire
 * lock, plus links to the cells below it. SetCell swaps the ground sprite by using the type's
 * integer value as an index, and picks a checkerboard background from the cell's position. Explode
 * removes one layer from the ground type, wipes any wire lock and spawns effects. It reports
 * cookie, jelly and chocolate progress to the mission manager, then asks the board to recheck
 * fish. The query methods let board code decide whether a cell blocks movement, can be shuffled,
 * or where a conveyor leads.
 */
using UnityEngine;

public class Cell : MonoBehaviour {
	private CellType m_CellType;
	public BoardPosition m_Pos;
	public Tile m_Tile;
	public UpperTile m_UpperTile;
	
	// Addition information:
	private bool m_SelectedInFomation;
	public bool m_ToBeExplode;

	/// <summary>
	/// Indexed by the integer value of CellType in SetCell, so it needs an entry for every type
	/// that is set.
	/// </summary>
	public Sprite[] m_CellSprites;
	public GameObject m_UpperTilePrefab;
	/// <summary>
	/// Two background sprites, chosen by the parity of the cell's row plus column.
	/// </summary>
	public Sprite[] m_SpriteList;

	private Cell m_DownCell;
	public Cell m_DownLeftCell;
	public Cell m_DownRightCell;
	
	public CellType cellType
	{
		get{
			return m_CellType;
		}
		set{
			m_CellType = value;
		}
	}

	public bool IsToBeExplode
	{
		get{
			return m_ToBeExplode;
		}
		set{
			m_ToBeExplode = value;
		}
	}
	
	public bool IsSelectedInFomation
	{
		get{
			return m_SelectedInFomation;
		}
		set{
			m_SelectedInFomation = value;
		}
	}

	public Cell Down
	{
		get{
			return m_DownCell;
		}
		set{
			m_DownCell = value;
		}
	}
	
	public Cell DownLeft
	{
		get{
			return m_DownLeftCell;
		}
		set{
			m_DownLeftCell = value;
		}
	}
	
	public Cell DownRight
	{
		get{
			return m_DownRightCell;
		}
		set{
			m_DownRightCell = value;
		}
	}
	
	// Use this for initialization
	void Start () {
		transform.FindChild("CellImage").GetComponent<SpriteRenderer>().enabled = true; //show again	
	}
	
	public void SetCell(CellType type)
	{
		// The tile goes back to the pool only when the cell changes from another type to
		// CELL_INVALID; all other type changes keep the tile.
		if ( type != m_CellType &&
		     type == CellType.CELL_INVALID && 
		     m_Tile)
		{
			SimplePool.Despawn(m_Tile.gameObject);
			m_Tile=null;
		}
		
		// Re-shows the ground image before its sprite is replaced.
		SetEmpty(true);	
		m_CellType = type;
		transform.FindChild("CellImage").GetComponent<SpriteRenderer>().sprite = m_CellSprites[(int)type];
		// A type value of 0 hides the background; any other value shows it.
		if((int)type != 0)
		{
			transform.FindChild("BackgroundImage").gameObject.SetActive(true);
			// Example: row 2, col 3 sums to 5, which is odd, so it uses m_SpriteList[1]; row 2,
			// col 4 sums to 6 and uses m_SpriteList[0].
			if((m_Pos.row+m_Pos.col)%2 == 0)
			{
				transform.FindChild("BackgroundImage").GetComponent<SpriteRenderer>().sprite = m_SpriteList[0];
				
			}
			else
			{
				transform.FindChild("BackgroundImage").GetComponent<SpriteRenderer>().sprite = m_SpriteList[1];
			}
		}	
		else
		{
			transform.FindChild("BackgroundImage").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Only toggles the ground image renderer: true shows it, false hides it. It does not touch
	/// m_Tile.
	/// </summary>
	public void SetEmpty(bool empty)
	{
		if(empty)
		{
			transform.FindChild("CellImage").GetComponent<SpriteRenderer>().enabled = true;
		}
		else
		{
			transform.FindChild("CellImage").GetComponent<SpriteRenderer>().enabled = false;
		}
	}
	
	/// <summary>
	/// A cell blocks if it has a wire lock, is invalid, or holds a tile that reports it cannot
	/// move. An empty valid cell with no lock does not block.
	/// </summary>
	public bool IsBlock()
	{
		return ( ( m_UpperTile && m_UpperTile.m_Type == UpperTileType.WIRE_LOCK  ) || 
		         m_CellType == CellType.CELL_INVALID ||    
		        (m_Tile && !m_Tile.IsMoveable()) );
	}
	
	/// <summary>
	/// Checks only for a tile, so an invalid cell with no tile also counts as empty.
	/// </summary>
	public bool IsEmpty()
	{
		return (m_Tile == null);
	}
	
	public bool IsInvalid()
	{
		return (m_CellType == CellType.CELL_INVALID);
	}

	public void Explode()
	{
		PlayExplosionEffect();
		
		// The wire lock is destroyed whatever the ground type is.
		if(m_UpperTile != null && m_UpperTile.m_Type == UpperTileType.WIRE_LOCK)
		{
			Destroy(m_UpperTile.gameObject);
			m_UpperTile = null;
		}
		
		// The checks are not else-if, but each layer is tested before the type it turns into. So
		// one Explode strips one layer: COOKIE1 becomes COOKIE, and ICE3 becomes ICE2, not normal.
		if(m_CellType == CellType.CELL_COOKIE)
		{
			SetCell(CellType.CELL_NORMAL);
			
			//mission check
			GameManager.Instance.MissionMgrInstance.HandleCookieCrack(this);
			
			
			// The effect is offset by -1 on z and handed to the board's Despawn with 1.
			GameObject go = SimplePool.Spawn("FxCookie", transform.position+new Vector3(0,0,-1), Quaternion.identity);
			GameManager.Instance.BoardInstance.Despawn(go, 1);
		}
		
		if(m_CellType == CellType.CELL_COOKIE1)
		{
			SetCell(CellType.CELL_COOKIE);
			
			GameObject go = SimplePool.Spawn("FxCookie", transform.position+new Vector3(0,0,-1), Quaternion.identity);
			GameManager.Instance.BoardInstance.Despawn(go, 1);
		}
		
		if(m_CellType == CellType.CELL_NUTELLA)
		{
			SetCell(CellType.CELL_NORMAL);
			
			// cellPos, row and earnFlag are filled by WillBeEarn. A chocolate tile with no cell
			// owner is spawned and sent flying to cellPos only when that call returns true.
			Vector3 cellPos = Vector3.zero;
			int row = 0;
			bool earnFlag = false;
			if(GameManager.Instance.MissionMgrInstance.WillBeEarn(TileType.CHOCOLATE, 0, ref cellPos, ref row,ref earnFlag))
			{			
				GameObject go = SimplePool.Spawn("Tile", Vector3.zero, Quaternion.identity);			
				go.transform.position = transform.position + new Vector3(0,0,-0.5f);
				go.GetComponent<Tile>().m_CellOwner = null;
				go.GetComponent<Tile>().SetTile(TileType.CHOCOLATE,0);
				go.GetComponent<Tile>().StartFlyToTarget(cellPos,0,row);
				
			}	
		}
		
		if(m_CellType == CellType.CELL_ICE1)
		{
			SetCell(CellType.CELL_NORMAL);
			
			GameObject go = SimplePool.Spawn("FxGroundIce", transform.position+new Vector3(0,0,-1), Quaternion.identity);
			GameManager.Instance.BoardInstance.Despawn(go, 1);
		}
		
		if(m_CellType == CellType.CELL_ICE2)
		{
			SetCell(CellType.CELL_ICE1);
			// Unlike the last ice layer, the ICE2 and ICE3 effects spawn at the cell's own z.
			GameObject go = SimplePool.Spawn("FxGroundIce", transform.position, Quaternion.identity);
			GameManager.Instance.BoardInstance.Despawn(go, 1);
		}
		
		if(m_CellType == CellType.CELL_ICE3)
		{
			SetCell(CellType.CELL_ICE2);
			GameObject go = SimplePool.Spawn("FxGroundIce", transform.position, Quaternion.identity);
			GameManager.Instance.BoardInstance.Despawn(go, 1);
		}
		
		if(m_CellType == CellType.CELL_GREEN_JELLY)
		{
			SetCell(CellType.CELL_NORMAL);
			GameManager.Instance.MissionMgrInstance.OnGreenRemoved();
		}
		
		if(m_CellType == CellType.CELL_RED_JELLY)
		{			
			SetCell(CellType.CELL_NORMAL);
			GameManager.Instance.MissionMgrInstance.OnRedRemoved();
		}
	
		// Runs after every explosion, whatever the ground type.
		GameManager.Instance.BoardInstance.CheckFishFree();
	}

	public void PlayExplosionEffect()
	{
		if(m_CellType == CellType.CELL_ICE1 || m_CellType == CellType.CELL_ICE2 || m_CellType == CellType.CELL_ICE3)
		{
			Vector3 pos = transform.position; 
			pos.z=-5.5f;
		}
		if(m_CellType == CellType.CELL_COOKIE)
		{
			Vector3 pos = transform.position; 
			pos.z=-5.5f;
		}
	}
	
	
	/// <summary>
	/// An existing upper tile is retyped in place. Otherwise the prefab is loaded from Resources,
	/// placed 0.6 units lower on z and linked back to this cell.
	/// </summary>
	public void SetUpperTile(UpperTileType type)
	{
		if(m_UpperTile != null)
		{
			m_UpperTile.SetUpperTile(type);
		}
		else
		{			
			GameObject go = (GameObject)Instantiate( Resources.Load<GameObject>("Prefab/UpperTile") ,transform.position +new Vector3(0,0,-0.6f), Quaternion.identity);
			m_UpperTile = go.GetComponent<UpperTile>();
			m_UpperTile.m_CellOwner = this;
			m_UpperTile.SetUpperTile(type);
		}
	}
	
	public void RemoveUpperTile()
	{
		if(m_UpperTile)
		{
			Destroy(m_UpperTile.gameObject);
			m_UpperTile=null;
		}
	}
	
	public bool IsAbleToShuffle()
	{
		bool bResult = false;
		
		if(m_Tile != null &&  m_Tile.IsShufferAble())
		{
			bResult = true;
		}
		return bResult;
	}
		
	public bool IsIce()
	{
		return ( m_CellType == CellType.CELL_ICE1 || 
		         m_CellType == CellType.CELL_ICE2 ||
				 m_CellType == CellType.CELL_ICE3 );
	}
	
	public bool IsGreenJelly()
	{
		return ( m_CellType == CellType.CELL_GREEN_JELLY );
	}
	
	public bool IsRedJelly()
	{
		return ( m_CellType == CellType.CELL_RED_JELLY );
	}
	
	public bool IsNormal()
	{
		return ( m_CellType == CellType.CELL_NORMAL );
	}
	
	public bool IsCookie()
	{
		return ( m_CellType == CellType.CELL_COOKIE );
	}
	
	public bool IsConvayor()
	{
		return ( m_CellType == CellType.CONVEYOR_UP ||
		         m_CellType == CellType.CONVEYOR_DOWN ||
		         m_CellType == CellType.CONVEYOR_LEFT ||
		         m_CellType == CellType.CONVEYOR_RIGHT );
	}
	
	public bool HasNetLock()
	{
		return ( m_UpperTile && m_UpperTile.m_Type == UpperTileType.WIRE_LOCK );
	}
	
	/// <summary>
	/// Moves row/col one step along the conveyor. Example: (3,4) on CONVEYOR_LEFT becomes (3,3),
	/// and on CONVEYOR_UP becomes (2,4). Other types leave both unchanged.
	/// </summary>
	public void GetConvayorNext(ref int row,ref int col)
	{
		switch(m_CellType)
		{
		case CellType.CONVEYOR_UP:
			row--;
			break;
		case CellType.CONVEYOR_DOWN:
			row++;
			break;
		case CellType.CONVEYOR_LEFT:
			col--;
			break;
		case CellType.CONVEYOR_RIGHT:
			col++;
			break;
		}
	}
}
