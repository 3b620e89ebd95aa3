/*
 * Static logging gate: SetLogMode stores one threshold, and each call writes to the Unity console
 * only when that threshold is at or above the call's level, prefixing the text with the sender's
 * string form.
 */
using System;
using System.Text;
using UnityEngine;

namespace UMod.Shared
{
	internal sealed class Log
	{
		private static LogLevel level = LogLevel.Warnings;

		public static void SetLogMode(LogLevel levelMask)
		{
			level = levelMask;
		}

		public static void Message(object sender, params object[] args)
		{
			if (level >= LogLevel.Messages)
			{
				Debug.Log(BuildMessage(sender, args));
			}
		}

		public static void Warning(object sender, params object[] args)
		{
			if (level >= LogLevel.Warnings)
			{
				Debug.LogWarning(BuildMessage(sender, args));
			}
		}

		public static void Error(object sender, params object[] args)
		{
			if (level >= LogLevel.Errors)
			{
				Debug.LogError(BuildMessage(sender, args));
			}
		}

		public static void Exception(Exception e)
		{
			if (level >= LogLevel.Exceptions)
			{
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// Builds "[sender]: a b c" and skips null args, but the space is chosen by index, so for
		/// args ("x", null) the result is "[S]: x " with a trailing space.
		/// </summary>
		private static string BuildMessage(object sender, params object[] args)
		{
			var message = new StringBuilder();
			message.Append(string.Format("[{0}]: ", sender.ToString()));

			for (int i = 0; i < args.Length; i++)
			{
				var arg = args[i];

				if (arg == null)
					continue;

				message.Append(arg.ToString());

				if (i < args.Length - 1)
					message.Append(' ');
			}

			return message.ToString();
		}
	}
}
