using System;
using System.Windows.Forms;

namespace SELRABEX {
	/// <summary>
	/// Определяет состояния в которых может находиться контрол
	/// </summary>
	public enum GalneNorControlState {
		/// <summary>
		/// Play and Stop are the only two states.
		/// </summary>
		Play,
		Stop,
	}

	/// <summary>
	/// Задаёт кнопки управления воспроизведением
	/// </summary>
	[Flags]
	public enum GalneNorButtons {
		Pause = 1,
		AVI = 2,

		B4 = 4,
		B2 = 8,
		B1 = 16,

		F4 = 32,
		F2 = 64,
		F1 = 128,
	}
}
