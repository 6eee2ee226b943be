using System;

namespace PSClient2 {

	// этот класс базовый для классов, что описывеют исключения при работе с видеоустройствами.
	// включает информацию о том, какие хост породил исключение
	public class EVideoHost : System.Exception {
		public VideoHost Host { get; private set; }
		public EVideoHost(VideoHost host, string message) : base(message) {
			Host = host;
		}
		/// <summary>
		/// String.Format runs before the base constructor; a null format or bad placeholder throws
		/// instead of building this exception.
		/// </summary>
		public EVideoHost(VideoHost host, string format, params object[] args) : this(host, String.Format(format, args)) { }
	}
}
