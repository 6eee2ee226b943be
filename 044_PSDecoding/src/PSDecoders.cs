using System;
using System.Collections.Generic;
using PSVideoIntrf;

namespace PSDecoding
{
	/// <summary>
	/// Класс для осуществления точки входа.
	/// </summary>
	public static class PSDecoders
	{
		private static Dictionary<PSFrameFormat, Type> f_decoders_map;

		static PSDecoders()
		{
			f_decoders_map = new Dictionary<PSFrameFormat, Type>();
			// Maps each input format to the type of decoder that handles it. Formats not listed
			// here have no decoder.
			f_decoders_map[PSFrameFormat.MJPEG] = typeof(PSMJPEGToRGB32Decoder);
			f_decoders_map[PSFrameFormat.H264] = typeof(PSH264ToRGB32Decoder);
		}

		/// <summary>
		/// Возвращает декодер по используемому формату кадра.
		/// </summary>
		/// <param name="input_format">Формат кадра входные потоков.</param>
		/// <returns>Декодер.</returns>
		/// <exception cref="KeyNotFoundException">Не найден декодер.</exception>
		public static IPSMediaDecoder GetDecoder(PSFrameFormat input_format)
		{
			if (!f_decoders_map.TryGetValue(input_format, out Type decoder_type))
			{
				throw new KeyNotFoundException($"Не найден декодер для формата {input_format}.");
			}

			// Each call creates a new decoder through its public parameterless constructor, so
			// callers own the instance they get back.
			return (IPSMediaDecoder)Activator.CreateInstance(decoder_type);
		}
	}
}
