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
		/// Always null, so values yielded by the routine, such as wait instructions, are ignored.
		/// Each MoveNext simply advances the routine once.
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
