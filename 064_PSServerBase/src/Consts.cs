/*
 * Default reader and writer time-outs, both one day; the writer reuses the reader's.
 */
using System;

using PSServerIntrf;

namespace PSServerBase
{
	public static class Consts
	{
		public static readonly TimeSpan DefaultReaderTimeOut = TimeSpan.FromDays(1);
		public static readonly TimeSpan DefaultWriterTimeOut = DefaultReaderTimeOut;
	}
}
