using System;

namespace UMod
{
	/// <summary>
	/// Logging routed to the Unity console; the format overloads take the same arguments as
	/// string.Format.
	/// </summary>
	public interface IModDebug
	{
		/// <summary>
		/// Logs a simple message to unity console
		/// </summary>
		/// <param name="message"></param>
		void LogMessage(string message);


		/// <summary>
		/// Logs a formatted message to unity console
		/// </summary>
		/// <param name="format"></param>
		/// <param name="args"></param>
		void LogMessage(string format, params object[] args);


		/// <summary>
		/// Logs a simple warning to unity console
		/// </summary>
		/// <param name="message"></param>
		void LogWarning(string message);


		/// <summary>
		/// Logs a formatted warning to unity console
		/// </summary>
		/// <param name="format"></param>
		/// <param name="args"></param>
		void LogWarning(string format, params object[] args);


		/// <summary>
		/// Logs an error message to unity console
		/// </summary>
		/// <param name="message"></param>
		void LogError(string message);


		/// <summary>
		/// Logs a formatted error to unity console
		/// </summary>
		/// <param name="format"></param>
		/// <param name="args"></param>
		void LogError(string format, params object[] args);


		/// <summary>
		/// Logs an exception to unity console
		/// </summary>
		/// <param name="e"></param>
		void LogException(Exception e);
	}
}
