/*
 * Disposable logging contract that takes a sender, a message and an optional integer level, which
 * defaults to zero.
 */
using System;

namespace PS3Intrf
{
	public interface ILogger : IDisposable
	{
		int MaxLogLevel { get; }
		void Log(string sender, string message, int level = 0);
	}
}
