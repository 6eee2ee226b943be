/*
 * Parses a flat MsgPack byte sequence into a dictionary by pairing keys and values. A non-empty
 * short string read while no key is pending becomes the key, and the next supported value is
 * stored under it and clears the key. Map headers drop any pending key, and unrecognized bytes are
 * skipped one at a time. A repeated key makes Dictionary.Add throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SelteVex
{
	public static class MsgPackWrapper
	{
		public static Dictionary<string, object> ParseMsgPack(byte[] source)
		{
			var currentIndex = -1;
			string currentKey = null;
			var deserialized = new Dictionary<string, object>();
			// Example: 0x81 0xA1 'a' 0x05 resets the key at the map header, takes "a" as the key,
			// then stores the integer 5 under it.
			while (currentIndex < source.Length - 1)
			{
				currentIndex++;
				var current = source[currentIndex];
				// small is the low nibble and big the high nibble; the branches below test these
				// to find the type byte.
				var small = current & 15;
				var big = current >> 4;
				if (big == 8)
				{
					currentKey = null;
				}
				else if (big >> 1 == 5)
				{
					var bytes = new List<byte>();
					// Fixstr: length is the low 5 bits of the byte.
					small = current & 31;
					for (var i = currentIndex + 1; i <= currentIndex + small; i++)
					{
						bytes.Add(source[i]);
					}
					var value = Encoding.UTF8.GetString(bytes.ToArray());
					if (currentKey == null)
					{
						// A zero-length string does not become a key, so the following value is
						// not paired with it.
						if (small > 0)
							currentKey = value;
					}
					else
					{
						deserialized.Add(currentKey, value);
						currentKey = null;
					}
					currentIndex += small;
				}
				else if ((current >> 7) == 0)
				{
					if (currentKey != null)
					{
						deserialized.Add(currentKey, (int)current);
						currentKey = null;
					}
				}
				else if (current == 205)
				{
					if (currentKey != null)
					{
						// Two big-endian bytes follow the marker: 0xCD 0x01 0x2C gives 256 + 44 =
						// 300.
						var value = (source[currentIndex + 1] << 8) + source[currentIndex + 2];
						deserialized.Add(currentKey, value);
						currentKey = null;
					}
					currentIndex += 2;
				}
				else if (big == 9)
				{  //save array
					if (currentKey != null)
					{
						var bytes = new List<int>();
						// Element count is the low nibble, 0 to 15; each element is either a plain
						// byte or a 205 marker followed by a two-byte big-endian value.
						var length = small;
						while (bytes.Count() != length)
						{
							currentIndex++;
							var current_ = 0;
							var current_byte = source[currentIndex];
							if (current_byte == 205)
							{
								current_ = (source[currentIndex + 1] << 8) + source[currentIndex + 2];
								currentIndex += 2;
							}
							else
							{
								current_ = current_byte;
							}
							bytes.Add(current_);
						}
						deserialized.Add(currentKey, bytes);
						currentKey = null;
					}
				}
				else if (current == 218)
				{
					if (currentKey != null)
					{
						var length = (source[currentIndex + 1] << 8) + source[currentIndex + 2];
						currentIndex += 3;
						// Rejects a declared length that runs past the end of the buffer before
						// allocating or copying.
						EnsureAvailable(source, currentIndex, length);
						var bytes = new byte[length];
						Array.Copy(source, currentIndex, bytes, 0, length);
						deserialized.Add(currentKey, bytes);
						currentKey = null;
						currentIndex += length;
					}
				}
				else if (current == 219)
				{
					if (currentKey != null)
					{
						// Big-endian 32-bit length; a top byte of 0x80 or more gives a negative
						// int, which EnsureAvailable rejects.
						var length = ((source[currentIndex + 4] & 0xFF)) | ((source[currentIndex + 3] & 0xFF) << 8) | ((source[currentIndex + 2] & 0xFF) << 16) | ((source[currentIndex + 1] & 0xFF) << 24);
						currentIndex += 5;
						EnsureAvailable(source, currentIndex, length);
						var bytes = new byte[length];
						Array.Copy(source, currentIndex, bytes, 0, length);
						deserialized.Add(currentKey, bytes);
						currentKey = null;
						currentIndex += (int)length;
					}
				}
			}
			return deserialized;
		}

		/// <summary>
		/// Throws FormatException for a negative offset or count, or when offset + count goes past
		/// the end of the buffer; the count is a long, so the sum cannot overflow.
		/// </summary>
		private static void EnsureAvailable(byte[] source, int offset, long count)
		{
			if (count < 0 || offset < 0 || offset + count > source.Length)
				throw new FormatException("Declared length exceeds the available data.");
		}
	}
}
