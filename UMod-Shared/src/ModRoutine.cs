/*
 * Runs routines on a hidden GameObject that persists across scenes. SafeStartCoroutine hands a
 * routine to Unity's coroutine scheduler. SafeStartSequential drives a routine to its end on the
 * calling thread through ModRoutineTask and rethrows any exception it caught. Exceptions from
 * tasks ticked in Update go to OnExceptionRaised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UMod.Shared
{
    internal sealed class ModRoutine : MonoBehaviour
	{
		private static GameObject parent = null;

		public static System.Action<Exception> OnExceptionRaised;

		public static Coroutine SafeStartCoroutine(IEnumerator routine)
		{
			return CreateParentIfRequired().StartCoroutine(routine);
		}

		public static void SafeStartSequential(IEnumerator routine)
		{
			var routineTask = new ModRoutineTask(routine);

			// Blocks until the whole nested routine stack is exhausted; yielded wait instructions
			// are ignored, so a routine that waits on frames or time does not pause here.
			while (routineTask.MoveNext())
				continue;

			if (routineTask.ThrownException != null)
				throw routineTask.ThrownException;
		}

		private IEnumerator TryCatchIterator(IEnumerator enumerator)
		{
			bool advance = false;
			object current;

			try
			{
				advance = enumerator.MoveNext();
				current = enumerator.Current;
			}
			catch (Exception ex)
			{
				if (OnExceptionRaised != null)
				{
					OnExceptionRaised(ex);
				}

				yield break;
			}

			yield return current;
		}

		private List<ModRoutineTask> runningTasks = new List<ModRoutineTask>();
		private Stack<ModRoutineTask> removeTasks = new Stack<ModRoutineTask>();

		private void Update()
		{
			// The count is captured before the loop and finished tasks are removed only
			// afterwards, so indices stay valid during iteration.
			for (int count = runningTasks.Count, i = 0; i < count; i++)
			{
				var task = runningTasks[i];

				if (!UpdateTask(task))
				{
					// Schedule for removal when we finish iterating this list
					// Removing elements while we are iterating over it 
					// causes many problems...
					removeTasks.Push(task);
				}
			}
			
			while (removeTasks.Count > 0)
				runningTasks.Remove(removeTasks.Pop());
		}

		private bool UpdateTask(ModRoutineTask task)
		{
			if (!task.MoveNext())
			{
				if (task.ThrownException != null)
				{
					ModEvent.Invoke(OnExceptionRaised, task.ThrownException);
				}

				return false;
			}

			return true;
		}

		private static ModRoutine CreateParentIfRequired()
		{
			if (parent == null)
			{
				parent = new GameObject("UModAsyncRoutine");
			}

			var routine = parent.GetComponent<ModRoutine>();

			if (routine == null)
			{
				routine = parent.AddComponent<ModRoutine>();
			}

			// This runs on every start and keeps the routine's GameObject alive across scene
			// loads.
			DontDestroyOnLoad(routine);

			return routine;
		}
	}
}
