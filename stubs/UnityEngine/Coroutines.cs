// Stand-in for UnityEngine's coroutine types (YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame) and
// the scheduler behind MonoBehaviour.StartCoroutine. A coroutine runs to its first yield at once; then, each frame
// after Update: null or any other value resumes it the next frame, WaitForSeconds after that much game (scaled)
// time, WaitForEndOfFrame at the end of the frame, a Coroutine or IEnumerator when that one has finished (an
// IEnumerator is run as a nested coroutine). Coroutines go on while their behaviour is disabled and stop when its
// GameObject is deactivated or destroyed. An exception ends the coroutine and is logged.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal Coroutine parent;      // the coroutine waiting for this one
		internal Coroutine waitingFor;  // the coroutine this one waits for
		internal bool nested;           // made from a yielded IEnumerator: stops with its parent
		internal bool done;
		internal bool endOfFrame;
		internal int resumeFrame;
		internal double resumeTime;

		internal Coroutine()
		{
		}
	}

	static class Coroutines
	{
		internal static readonly List<Coroutine> all = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, Coroutine parent)
		{
			var c = new Coroutine { owner = owner, routine = routine, parent = parent, nested = parent != null };
			all.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (c.done)
				return;
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Engine.LogException(e);
				more = false;
			}
			if (c.done)
				return;
			if (!more || c.owner.destroyed)
			{
				Finish(c);
				return;
			}
			c.resumeFrame = Engine.FrameCount + 1;
			c.resumeTime = 0;
			c.endOfFrame = false;
			switch (c.routine.Current)
			{
				case WaitForSeconds w:
					c.resumeTime = Time.now + w.seconds;
					break;
				case WaitForEndOfFrame _:
					c.endOfFrame = true;
					break;
				case Coroutine child:
					if (!child.done)
					{
						child.parent = c;
						c.waitingFor = child;
					}
					break;
				case IEnumerator e:
					Coroutine nested = Start(c.owner, e, c);
					if (!nested.done)
						c.waitingFor = nested;
					break;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			Coroutine p = c.parent;
			if (p != null && !p.done && p.waitingFor == c)
			{
				p.waitingFor = null;
				if (!Dead(p))
					Step(p);
			}
		}

		internal static void Stop(Coroutine c)
		{
			c.done = true;
			if (c.waitingFor != null && c.waitingFor.nested)
				Stop(c.waitingFor);
			Coroutine p = c.parent;
			if (p != null && !p.done && p.waitingFor == c)
			{
				p.waitingFor = null;
				p.resumeFrame = Engine.FrameCount + 1;
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in all)
				if (!c.done && ReferenceEquals(c.owner, owner))
					c.done = true;
		}

		static bool Dead(Coroutine c)
		{
			return c.owner.destroyed || !c.owner.owner.activeInHierarchy;
		}

		// After Update: coroutines whose frame or time has come.
		internal static void RunFrame()
		{
			int n = all.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine c = all[i];
				if (c.done || c.waitingFor != null || c.endOfFrame)
					continue;
				if (Dead(c))
					c.done = true;
				else if (Engine.FrameCount >= c.resumeFrame && Time.now + 1e-5 >= c.resumeTime)
					Step(c);
			}
		}

		internal static void RunEndOfFrame()
		{
			int n = all.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine c = all[i];
				if (c.done || !c.endOfFrame || c.waitingFor != null)
					continue;
				c.endOfFrame = false;
				if (Dead(c))
					c.done = true;
				else
					Step(c);
			}
		}
	}
}
