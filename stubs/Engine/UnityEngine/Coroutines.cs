// Stand-in for Unity's coroutines and yield instructions: a routine runs at once to its first yield, then
// resumes as Unity resumes it (null and WaitForSeconds after Update, WaitForEndOfFrame at the end of the
// frame, a nested Coroutine or IEnumerator when it ends, an AsyncOperation when it is done).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal bool m_Done;
		internal Coroutine m_Parent;          // waits for this one to end
		internal object m_Wait;               // what it yielded
		internal int m_Frame;                 // frame of the yield
		internal float m_ResumeTime;
	}

	public static partial class Host
	{
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static bool s_InEndOfFrame;

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine };
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Coroutines)
				if (c.m_Owner == (object)owner) c.m_Done = true;
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		static void Step(Coroutine c)
		{
			while (true)
			{
				bool more;
				try { more = c.m_Routine.MoveNext(); }
				catch (Exception e) { LogException(e); more = false; }
				if (!more)
				{
					Finish(c);
					return;
				}
				object y = c.m_Routine.Current;
				c.m_Wait = y;
				c.m_Frame = Time.frameCount;
				if (y is IEnumerator) y = c.m_Wait = StartCoroutine(c.m_Owner, (IEnumerator)y);
				Coroutine child = y as Coroutine;
				if (child != null)
				{
					if (child.m_Done) continue;
					child.m_Parent = c;
					return;
				}
				if (y is WaitForSeconds) c.m_ResumeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
				if (y is WaitForEndOfFrame && s_InEndOfFrame) c.m_Frame = Time.frameCount + 1;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			Coroutine parent = c.m_Parent;
			c.m_Parent = null;
			if (parent != null && !parent.m_Done && Alive(parent)) Step(parent);
		}

		static bool Alive(Coroutine c)
		{
			return c.m_Owner && c.m_Owner.gameObject.activeInHierarchy;
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object y = c.m_Wait;
			if (y is Coroutine) return false;
			if (y is WaitForEndOfFrame) return endOfFrame && c.m_Frame <= Time.frameCount;
			if (endOfFrame || c.m_Frame >= Time.frameCount) return false;
			if (y is WaitForSeconds) return Time.time >= c.m_ResumeTime - 1e-4f;
			if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			s_InEndOfFrame = endOfFrame;
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (!Alive(c)) { c.m_Done = true; continue; }
				if (Ready(c, endOfFrame)) Step(c);
			}
			s_InEndOfFrame = false;
			s_Coroutines.RemoveAll(c => c.m_Done);
		}
	}
}
