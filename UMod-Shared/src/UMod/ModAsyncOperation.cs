using System;
using System.Collections;
using UnityEngine;

namespace UMod
{
	/// <summary>
	/// An asynchronous operation representing the loading of a single Mod
	/// </summary>
	public sealed class ModAsyncOperation<T> : ModAsyncOperation where T : class
	{
		/// <summary>
		/// Gets the Mod that was loaded
		/// </summary>
		public new T Result
		{
			// Hides the base Result. A value set here is not visible through the base Result or
			// through Current, which stay null.
			get
			{
				return result;
			}
			internal set
			{
				result = value;
			}
		}

		private T result = null;

		internal ModAsyncOperation()
		{
		}

		internal static new ModAsyncOperation<T> Error(string message = null, object userData = null)
		{
			var op = new ModAsyncOperation<T>();
			// A null message becomes "Unknown Error". The operation is returned already done,
			// failed and at progress 1.
			op.status = message == null ? "Unknown Error" : message;
			op.MarkAsCompleted(false, userData);

			return op;
		}
	}

	/// <summary>
	/// An asynchronous operation representing the loading of a single Mod
	/// </summary>
	public class ModAsyncOperation : IEnumerator
	{
		/// <summary>
		/// Gets the asset that was loaded
		/// </summary>
		public UnityEngine.Object Result
		{
			get
			{
				return result;
			}
			internal set
			{
				result = value;
			}
		}

		/// <summary>
		/// The current operation status
		/// </summary>
		public string Status
		{
			get
			{
				return status;
			}
			internal set
			{
				status = value;
			}
		}

		/// <summary>
		/// The zero to one progress as the operation moves towards completion
		/// </summary>
		public float Progress
		{
			get
			{
				return progress;
			}
			internal set
			{
				// Values outside 0..1 are clamped, so setting 1.5 stores 1 and setting -0.2 stores
				// 0.
				progress = Mathf.Clamp01(value);
			}
		}

		/// <summary>
		/// The operation progress as a percentage value.
		/// <para> 
		/// Basically an int version of Progress
		/// </para>
		/// </summary>
		public int ProgressPercentage
		{
			get
			{
				// Truncates, so a progress of 0.999 reports 99 until MarkAsCompleted sets it to
				// exactly 1.
				return (int)(progress * 100f);
			}
		}

		/// <summary>
		/// Returns true when the operation has ended successfully or otherwise
		/// </summary>
		public bool IsDone
		{
			get
			{
				return isDone;
			}
		}

		/// <summary>
		/// True by default, false if there was an error performing the load
		/// </summary>
		public bool IsSuccessful
		{
			get
			{
				return isSuccessful;
			}
		}

		/// <summary>
		/// Allows this object to iterate through coroutines
		/// </summary>
		public object Current
		{
			get
			{
				return result;
			}
		}

		/// <summary>
		/// Returns any user data that was passed in with a notification
		/// </summary>
		internal object UserData
		{
			get
			{
				return userData;
			}
		}
		protected object userData = null;

		protected bool isSuccessful = false;
		protected string status = string.Empty;
		private UnityEngine.Object result = null;
		private float progress = 0.0f;
		private bool isDone = false;

		internal ModAsyncOperation()
		{
		}

		/// <summary>
		/// Moves this object to the next coroutine iteration
		/// </summary>
		public bool MoveNext()
		{
			// Returning true while not done keeps a coroutine that yields this object waiting, one
			// frame at a time.
			if (IsDone == false)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Resets this enumerator back to its starting position
		/// </summary>
		public void Reset()
		{
			result = null;
			status = string.Empty;
			progress = 0.0f;
			isDone = false;
		}

		/// <summary>
		/// Call to mark this operation as done
		/// </summary>
		internal void MarkAsCompleted(bool success, object userData = null)
		{
			// Progress is forced to 1 even on failure, so a finished operation always reports 100
			// percent.
			isSuccessful = success;
			this.userData = userData;
			progress = 1f;
			isDone = true;
		}

		/// <summary>
		/// Returns a ModAsyncOperation that has completed with a generic error
		/// </summary>
		internal static ModAsyncOperation Error(string message = null, object userData = null)
		{
			var op = new ModAsyncOperation();
			op.status = message == null ? "Unknown Error" : message;
			op.MarkAsCompleted(false, userData);

			return op;
		}
	}
}
