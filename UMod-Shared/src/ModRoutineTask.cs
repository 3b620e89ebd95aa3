using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UMod.Shared
{
	/// <summary>
	/// A simple class for executing coroutines without Unity's 
	/// GameObject/scene based Coroutine system
	/// </summary>
	[Serializable]
	internal sealed class ModRoutineTask : IEnumerator
	{
		/// <summary>
		/// Always null, so values yielded by the routine, such as wait instructions, are ignored,
		/// except nested routines. Each MoveNext simply advances the innermost routine once.
		/// </summary>
		public object Current
		{
			get
			{
				return null;
			}
		}

		public Exception ThrownException
		{
			get
			{
				return thrownException;
			}
		}

		private Stack<IEnumerator> tasks = new Stack<IEnumerator>();
		private Exception thrownException = null;

		public ModRoutineTask(IEnumerator routine)
		{
			tasks.Push(routine);
		}

		public bool MoveNext()
		{
			if (tasks.Count == 0)
				return false;

			// Get the currently active (top) routine in the stack and attempt to advance that
			IEnumerator task = tasks.Peek();
			
			try
			{
				bool hasRemaining = task.MoveNext();

				if (!hasRemaining)
				{
					// We are done with this entire iteration, remove it
					tasks.Pop();
				}
				else if (task.Current is IEnumerator nested)
				{
					// A yielded routine runs to its end before this one goes on
					tasks.Push(nested);
				}

				return hasRemaining || tasks.Count > 0;
			}
			catch(Exception e)
			{
				// The exception is kept and the stack cleared, so every later MoveNext returns
				// false.
				thrownException = e;
				Reset();

				return false;
			}
		}

		public void Reset()
		{
			tasks.Clear();
		}
	}
}
