/*
 * Declares a generic callback by which a sender hands PSDTDataArgs<T> to handlers.
 */
using System;

namespace SELRABEX {
	public delegate void PSDTNeedDataEvent<T>(Object sender, PSDTDataArgs<T> e);
}
