// The player's commands: run frames, feed taps, drags and keys, call what a UI button's onClick calls, set a
// public field as Unity's Inspector does, show the objects of the loaded scenes, list the PlayerPrefs, set the
// random seed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static class Commands
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public static void Execute(string line, TextWriter output)
		{
			string[] w = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) return;
			try
			{
				switch (w[0])
				{
					case "frames": Host.Frames(int.Parse(w[1])); break;
					case "wait": Host.Wait(float.Parse(w[1], Inv)); break;
					case "tap": Tap(F(w[1]), F(w[2]), w.Length > 3 ? int.Parse(w[3]) : 0); break;
					case "drag": Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4])); break;
					case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
					case "call": output.WriteLine(Call(w[1], w[2], w.Length > 3 ? string.Join(" ", w, 3, w.Length - 3) : null)); break;
					case "type": output.WriteLine(Type(w[1], w.Length > 2 ? string.Join(" ", w, 2, w.Length - 2) : "")); break;
					case "set": output.WriteLine(Set(w[1], w[2], string.Join(" ", w, 3, w.Length - 3))); break;
					case "show": output.Write(Show(w.Length > 1 ? w[1] : null)); break;
					case "prefs": foreach (KeyValuePair<string, string> p in PlayerPrefs.All()) output.WriteLine(p.Key + " = " + p.Value); break;
					case "seed": UnityEngine.Random.InitState(int.Parse(w[1])); break;
					default: output.WriteLine("unknown command: " + w[0]); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is InvalidOperationException)
			{
				output.WriteLine("bad command: " + line + " (" + e.Message + ")");
			}
		}

		static float F(string s) { return float.Parse(s, Inv); }

		public static void Tap(float x, float y, int button = 0)
		{
			Input.SetMouse(new Vector3(x, y, 0), true, button);
			Host.Frame();
			Input.SetMouse(new Vector3(x, y, 0), false, button);
			Host.Frame();
		}

		public static void Drag(float x1, float y1, float x2, float y2)
		{
			Input.SetMouse(new Vector3(x1, y1, 0), true);
			Host.Frame();
			Input.MoveMouse(new Vector3(x2, y2, 0));
			Host.Frame();
			Input.SetMouse(new Vector3(x2, y2, 0), false);
			Host.Frame();
		}

		public static void Key(KeyCode key)
		{
			Input.SetKey(key, true);
			Host.Frame();
			Input.SetKey(key, false);
			Host.Frame();
		}

		/// <summary>Finds an object by scene path: a root's name, then children's names separated by '/'. A name
		/// "NAME#N" picks the N-th object of that name (from 1).</summary>
		public static GameObject Find(string path)
		{
			List<Transform> roots = new List<Transform>();
			foreach (GameObject root in Host.Roots()) roots.Add(root.transform);
			Transform t = Find(roots, path.Split('/'), 0);
			return t != null ? t.gameObject : null;
		}

		static Transform Find(IEnumerable<Transform> level, string[] parts, int i)
		{
			string name = parts[i];
			int hash = name.LastIndexOf('#'), n = 0, count = 0;
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
			foreach (Transform t in level)
			{
				if (t.name != name || (n > 0 && ++count != n)) continue;
				List<Transform> children = new List<Transform>();
				foreach (Transform child in t) children.Add(child);
				Transform found = i == parts.Length - 1 ? t : Find(children, parts, i + 1);
				if (found != null || n > 0) return found;
			}
			return null;
		}

		/// <summary>The component named by COMPONENT.MEMBER on the object at path, and MEMBER; null and why if none.</summary>
		static Component Target(string path, string target, out string member, out string error)
		{
			GameObject go = Find(path);
			int dot = target.LastIndexOf('.');
			member = dot < 0 ? null : target.Substring(dot + 1);
			error = go == null ? "no object " + path : dot < 0 ? "expected COMPONENT.MEMBER" : "no component " + target.Substring(0, dot) + " on " + path;
			if (go != null && dot >= 0)
				foreach (Component c in go.GetComponents<Component>())
					if (c.GetType().Name == target.Substring(0, dot)) return c;
			return null;
		}

		/// <summary>Does what a UI button's onClick does: calls COMPONENT.METHOD on the object, with one argument.</summary>
		public static string Call(string path, string target, string arg)
		{
			string method, error;
			Component c = Target(path, target, out method, out error);
			if (c == null) return error;
			// Only public instance methods are matched, by name and by argument count, and the
			// first match is invoked; Unity's onClick can also target property setters.
			foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (m.Name != method || ps.Length != (arg == null ? 0 : 1)) continue;
				object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, ps[0].ParameterType, Inv) };
				try { m.Invoke(c, args); }
				catch (TargetInvocationException e) { Host.LogException(e.InnerException); }
				return "called " + target + (arg == null ? "" : "(" + arg + ")");
			}
			return "no method " + method + " on " + c.GetType().Name;
		}

		/// <summary>What Unity's Inspector does: sets COMPONENT.FIELD, a public field of a plain type, on the object.</summary>
		public static string Set(string path, string target, string value)
		{
			string field, error;
			Component c = Target(path, target, out field, out error);
			if (c == null) return error;
			// Only public fields are looked up here, whereas Unity's Inspector also sets private
			// fields marked [SerializeField].
			FieldInfo f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public);
			if (f == null || !(f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string))) return "no plain field " + field + " on " + c.GetType().Name;
			f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value, true) : Convert.ChangeType(value, f.FieldType, Inv));
			return "set " + target + " = " + Convert.ToString(f.GetValue(c), Inv);
		}

		/// <summary>What typing into an input field (or picking a dropdown entry) leaves in it; the field's
		/// end-edit or value-changed handler is then a `call`.</summary>
		public static string Type(string path, string text)
		{
			GameObject go = Find(path);
			InputField input = go != null ? go.GetComponent<InputField>() : null;
			Dropdown dropdown = go != null ? go.GetComponent<Dropdown>() : null;
			if (input != null) input.text = text;
			else if (dropdown != null) dropdown.value = int.Parse(text, Inv);
			else return "no input field or dropdown at " + path;
			return "typed " + text;
		}

		/// <summary>The active objects under path (or every loaded scene) with what they show.</summary>
		public static string Show(string path)
		{
			StringBuilder sb = new StringBuilder();
			if (path != null)
			{
				GameObject go = Find(path);
				if (go == null) return "no object " + path + "\n";
				Show(go, path.Contains("/") ? path.Substring(0, path.LastIndexOf('/') + 1) : "", sb);
				return sb.ToString();
			}
			foreach (GameObject root in Host.Roots())
				Show(root, "", sb);
			return sb.ToString();
		}

		static void Show(GameObject go, string prefix, StringBuilder sb)
		{
			if (!go.activeInHierarchy) return;
			string path = prefix + go.name;
			Vector3 p = go.transform.position;
			sb.Append(path).Append(" (").Append(p.x.ToString("0.##", Inv)).Append(", ").Append(p.y.ToString("0.##", Inv)).Append(")");
			foreach (Component c in go.GetComponents<Component>())
			{
				string d = Describe(c);
				if (d != null) sb.Append(' ').Append(d);
			}
			sb.Append('\n');
			foreach (Transform child in go.transform)
				Show(child.gameObject, path + "/", sb);
		}

		static string Describe(Component c)
		{
			if (c is Text) return "text=\"" + ((Text)c).text + "\"";
			if (c is InputField) return "input=\"" + ((InputField)c).text + "\"";
			if (c is Dropdown) return "dropdown=" + ((Dropdown)c).value;
			if (c is Image) return ((Image)c).sprite != null ? "image=" + ((Image)c).sprite.name : null;
			if (c is SpriteRenderer) return ((SpriteRenderer)c).sprite != null ? "sprite=" + ((SpriteRenderer)c).sprite.name : null;
			if (c is Animator) return ((Animator)c).currentState != null ? "anim=" + ((Animator)c).currentState : null;
			if (c is SkeletonRenderer) return ((SkeletonRenderer)c).skeleton != null && ((SkeletonRenderer)c).skeleton.SkinName != null ? "skin=" + ((SkeletonRenderer)c).skeleton.SkinName : null;
			if (c.GetType().Assembly != typeof(GameManager).Assembly) return null;
			StringBuilder sb = new StringBuilder(c.GetType().Name).Append('{');
			bool first = true;
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type t = f.FieldType;
				if (!(t.IsPrimitive || t.IsEnum || t == typeof(string))) continue;
				sb.Append(first ? "" : ", ").Append(f.Name).Append('=').Append(Convert.ToString(f.GetValue(c), Inv));
				first = false;
			}
			return sb.Append('}').ToString();
		}
	}
}
