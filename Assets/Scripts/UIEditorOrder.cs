/*
 * One editable order row for UIEditor, a type dropdown plus a quantity field; any value change
 * makes UIEditor rebuild all orders from every row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEditorOrder : MonoBehaviour {

	public Dropdown							m_DropDown;
	public InputField						m_InputField;
	public Text								m_CaptionText;
	public int								index;
    public UIEditor                         m_UIEditor;

    void Awake()
    {
        m_CaptionText.text = "Order: " + (index + 1);
    }

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnValueChanged(int value)
	{
        m_UIEditor.OnOrdersChanged();
	}

	public void OnEndEdit()
	{
        
	}

    public void SetOrder(int type, int quantity)
    {
        // Type -1 maps to dropdown entry 0, the empty choice; OnOrdersChanged subtracts 1 to
        // reverse this.
        m_DropDown.value = type + 1;
        m_InputField.text = quantity + "";
    }
}
