// The scene LevelEditor, built in code as Unity would load it from its scene file:
// the level editor: an editor board and its mission page.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static void LevelEditor()
		{
			Managers();
			Build.Go("Main Camera", null, typeof(Camera));

			// Board first: its Start preloads the pools that LevelEditor.Start spawns from.
			GameObject go = Build.Go("Board", null, typeof(Board), typeof(global::LevelEditor));
			Board board = go.GetComponent<Board>();
			board.m_EditorMode = true;
			board.m_CellPrefab = s_CellPrefab;
			board.m_TilePrefab = s_TilePrefab;
			board.m_CellBorderPrefab = s_CellBorderPrefab;

			GameObject ui = Build.Ui("UIEditor", null, typeof(UIEditor));
			UIEditor editor = ui.GetComponent<UIEditor>();
			global::LevelEditor levelEditor = go.GetComponent<global::LevelEditor>();
			levelEditor.m_LevelText = Build.Ui("LevelText", ui, typeof(Text)).GetComponent<Text>();
			levelEditor.m_UIEditor = editor;
			editor.m_LevelEditor = levelEditor;
			editor.m_LevelInput = EditorField("LevelInput", ui);

			// Edits on the board are ignored while the mission page shows.
			GameObject page = Build.Ui("MissionPage", ui).Off();
			editor.m_MissionPage = page;
			editor.m_MissionTypeSelect = Build.Ui("MissionType", page, typeof(Dropdown)).GetComponent<Dropdown>();
			editor.m_OrderList = new UIEditorOrder[3];
			for (int i = 0; i < editor.m_OrderList.Length; i++)
			{
				GameObject row = Build.Ui("Order" + (i + 1), page);
				UIEditorOrder order = editor.m_OrderList[i] = row.AddComponent<UIEditorOrder>();
				order.index = i;
				order.m_UIEditor = editor;
				order.m_DropDown = Build.Ui("Type", row, typeof(Dropdown)).GetComponent<Dropdown>();
				order.m_InputField = EditorField("Quantity", row);
				order.m_CaptionText = Build.Ui("Caption", row, typeof(Text)).GetComponent<Text>();
			}
			editor.m_MovesInput = EditorField("Moves", page);
			editor.m_Star1Input = EditorField("Star1", page);
			editor.m_Star2Input = EditorField("Star2", page);
			editor.m_Star3Input = EditorField("Star3", page);
			editor.m_FairyInput = EditorField("Fairy", page);
			editor.m_IceCreamInput = EditorField("IceCream", page);
			editor.m_CookieInput = EditorField("Cookie", page);
		}

		static InputField EditorField(string name, GameObject parent)
		{
			return Build.Ui(name, parent, typeof(InputField)).GetComponent<InputField>();
		}
	}
}
