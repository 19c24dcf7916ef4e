/*
 * Collects unrelated helpers: small field holders, a byte remapper, an encoder that turns a bitmap
 * into a JavaScript statement, a settings report, an ADI unit converter and static readers of
 * machine settings. BinaryMap.DoBinaryMap copies bytes into a new buffer through a list of maps,
 * recursing through DeepMap for nested arrays, then frames the buffer with a size header and a
 * checksum. TEncoding.BuildJsVar reads a bitmap and ranks its colours into a lookup table.
 * CompressAndEncodeIntoB64 and SearchForSpan then turn the pixels into opcode markup, and
 * BuildJSVar wraps both base64 strings in one statement. CommunicationSettingsInfo.GetInformation
 * joins its own properties with registry reads from PelvoTia. CUnitConversion.ConvertADIToADI
 * converts in two steps through the base unit of an ADI unit type.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Configuration;
using System.Windows.Forms;
using Microsoft.Win32;
using Quabetro.INSITE.ClassAdi;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Drawing;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using EnvDTE;

namespace Elneto.Utilities
{
	public class WellRunPair
	{
		public string Well;
		public string Run;
        public WellRunPair(string well, string run)
        {
            Well = well;
            Run = run;
        }
	}
	public class SidetrackInfo
	{
		public string Well;
		public double Time;
		public double Depth;
		public SidetrackInfo(string well, double time, double depth)
		{
			Well = well;
			Time = time;
			Depth = depth;
		}
	}
	public class KeyFilters
	{
		public bool IsExclusive;
		public List<string> Filters;
		public KeyFilters(bool isExclusive, List<string> filters)
		{
			IsExclusive = isExclusive;
			Filters = filters;
		}
	}
	public class AdiValueInfo
	{
		public string VarName;
		public string ShortUnit;
		public IConvertible Value;
		public string ErrorMessage;
		public AdiValueInfo(string varName, IConvertible value, string shortUnit)
		{
			VarName = varName;
			Value = value;
			ShortUnit = shortUnit;
		}
		/// <summary>
		/// ShortUnit is left null here, and ErrorMessage stays null under both constructors until a
		/// caller sets it.
		/// </summary>
		public AdiValueInfo(string varName, IConvertible value)
		{
			VarName = varName;
			Value = value;
			ShortUnit = null;
		}
	}
	/// <summary>
	/// One copy rule for DoBinaryMap: NumberOfConsecutiveBytes bytes starting at SourceAddress go
	/// to DestinationAddress onward. When Factors is set, each byte is instead spread through
	/// nested arrays by DeepMap. Both addresses are bytes, so a map can only start within the first
	/// 256 positions.
	/// </summary>
	public class BinaryMap
	{
		public Byte SourceAddress;
		public Byte DestinationAddress;
		public Int32 NumberOfConsecutiveBytes;
		public TFactors[] Factors;
		public BinaryMap(Byte sourceAddress, Byte destinationAddress, Int32 numberOfBytesToMap, TFactors[] factors)
		{
			SourceAddress = sourceAddress;
			DestinationAddress = destinationAddress;
			NumberOfConsecutiveBytes = numberOfBytesToMap;
			Factors = factors;
		}
		/// <summary>
		/// The destination buffer gets the same length as the source.
		/// </summary>
		public static Byte[] DoBinaryMap(Byte[] source, BinaryMap[] maps, ref string errors) { return DoBinaryMap(source, maps, source.Length, ref errors); }
		/// <summary>
		/// The result is framed: bytes 0 and 1 hold the buffer size big-endian, and the last two
		/// bytes hold a 16-bit wrapping sum of every other byte. Maps run after the size header is
		/// written, so a map aimed at byte 0 or 1 replaces it, while the checksum is written last
		/// and overwrites anything mapped there. Any exception, such as an address past either
		/// array, a null maps array or a size under 2, is caught: errors gets the message and stack
		/// trace, and the partly filled buffer is still returned.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods",
			Justification = "Doesn't know that DeepMap handles the null case.")]
		public static Byte[] DoBinaryMap(byte[] source, BinaryMap[] maps, Int32 sizeOfDestinationInBytes, ref string errors)
		{
			// errors is cleared first, so an empty string after the call means no exception
			// occurred.
			errors = "";
			UInt16 Checksum;
			byte[] Destination = new Byte[sizeOfDestinationInBytes];
			for (int i = 0; i < Destination.Length; i++) Destination[i] = 0;
			try
			{
				// Only the low 16 bits of the size are stored; the mask keeps Convert.ToByte from
				// overflowing for sizes above 65535.
				Destination[0] = Convert.ToByte((sizeOfDestinationInBytes >> 8) & 0xFF);
				Destination[1] = Convert.ToByte(sizeOfDestinationInBytes & 0xFF);
				foreach (BinaryMap map in maps)
				{
					for (int i = 0; i < map.NumberOfConsecutiveBytes; ++i)
					{
						// Each byte of the run is handled on its own, so with Factors set DeepMap
						// is called once per byte, with both base addresses shifted by i.
						if (map.Factors == null)
							Destination[map.DestinationAddress + i] = source[map.SourceAddress + i];
						else
							DeepMap(map.Factors, 0, map.SourceAddress + i, map.DestinationAddress + i, source, ref Destination);
					}
				}
				Checksum = 0;
				// The sum stops two short of the end so the checksum bytes do not count
				// themselves. Example: a 6-byte buffer holding 0, 6, 1, 2 sums to 9, so the last
				// two bytes become 0x00 and 0x09.
				for (int i = 0; i < Destination.Length - 2; ++i)
				{
					// The UInt16 cast wraps the running sum modulo 65536.
					Checksum = (UInt16)(Destination[i] + Checksum);
				}
				Destination[Destination.Length - 2] = Convert.ToByte((Checksum >> 8) & 0xFF);
				Destination[Destination.Length - 1] = Convert.ToByte(Checksum & 0xFF);
			}
			catch (Exception e)
			{
				errors = e.Message + "\r\n" + e.StackTrace;
			}
			return Destination;
		}
		/// <summary>
		/// Walks one nesting level per recursion: at each level, copy i is offset by i times
		/// SourceArrayLength in the source and by i times DestinationArrayLength in the
		/// destination. Only the last level copies a byte. Example: factors (2, 4, 8) then (3, 1,
		/// 1) from source s to destination d copy s..s+2 to d..d+2 and s+4..s+6 to d+8..d+10. An
		/// empty factors array or a zero ArraySizeInBytes copies nothing.
		/// </summary>
		private static void DeepMap(TFactors[] arrayInfos, int currentLevel, int srcStartAddress, int destStartAddress, byte[] source, ref Byte[] destination)
		{
			if (currentLevel < arrayInfos.Length)
			{
				for (int i = 0; i < arrayInfos[currentLevel].ArraySizeInBytes; ++i)
				{
					int srcAddress = srcStartAddress;
					int destAddress = destStartAddress;
					srcAddress += (i * arrayInfos[currentLevel].SourceArrayLength);
					destAddress += (i * arrayInfos[currentLevel].DestinationArrayLength);
					if (currentLevel == arrayInfos.Length - 1)
					{
						destination[destAddress] = source[srcAddress];
					}
					else
					{
						DeepMap(arrayInfos, currentLevel + 1, srcAddress, destAddress, source, ref destination);
					}
				}
				++currentLevel;
			}
		}
		/// <summary>
		/// One nesting level for DeepMap: how many copies, and the stride between them in source
		/// and destination.
		/// </summary>
		public class TFactors
		{
			public Int32 ArraySizeInBytes;
			public Int32 SourceArrayLength;
			public Int32 DestinationArrayLength;
			public TFactors(Int32 arraySize, Int32 sourceArrayLength, Int32 destinationArrayLength)
			{
				ArraySizeInBytes = arraySize;
				SourceArrayLength = sourceArrayLength;
				DestinationArrayLength = destinationArrayLength;
			}
		}
	}

	/// <summary>
	/// Turns a bitmap into palette-indexed run-length markup for a JavaScript TImage, and holds
	/// readers for that markup. The base64 lookup and the Mask constants are shared by both
	/// directions.
	/// </summary>
	public class TEncoding
	{
		#region ----------------------- Fields and Class Objects ------------------------

		// Base64 lookup table
		static private Dictionary<char, byte> _base64Decoder;

		// Span range limit
		private const int RGB_Span_Limit = 64; //2^6

		/// <summary>
		/// Media interchange format markup key. Deviations from specification should be
		/// reflected here.
		/// </summary>
		private static class Mask
		{
			/// <summary>
			/// The top two bits of a markup byte select the command. 00 is a raw RGB run, and 01 is
			/// one cached colour whose 14-bit index spans the low 6 bits and the next byte. 10 is a
			/// repeated cached colour followed by a count byte, and 11 is a background run with a
			/// 14-bit count.
			/// </summary>
			internal const UInt16
				Op_Single = 0x4000
				, Op_Span = 0x8000
				, Lsb14 = 0x3FFF
				;
			internal const Byte
				Opcode = 0xC0
				, Lower6 = 0x3F
				, OneByte = 0xFF
				;
		}
		#endregion

		#region --------------------- Construction and Destruction ----------------------

		/// <summary>
		/// Builds the standard base64 alphabet lookup, giving A to Z the values 0 to 25, a to z 26
		/// to 51, digits 52 to 61, '+' 62 and '/' 63.
		/// </summary>
		static TEncoding()
		{
			//B64 mapping
			_base64Decoder = new Dictionary<char, byte>();
			byte v = 0;
			for (char i = 'A'; i <= 'Z'; ++i) { _base64Decoder.Add(i, v++); }
			for (char i = 'a'; i <= 'z'; ++i) { _base64Decoder.Add(i, v++); }
			for (char i = '0'; i <= '9'; ++i) { _base64Decoder.Add(i, v++); }
			_base64Decoder.Add('+', v++); ;
			_base64Decoder.Add('/', v++);
			// Padding maps to 0 so it adds no bits when a group of four characters is shifted
			// together.
			_base64Decoder.Add('=', 0);
		}
		#endregion

		#region --------------------------- Public Methods ---------------------------

		// for png-to-js utility
		public class BitmapInfo
		{
			public string JsVar;
			public Int32 Width;
			public Int32 Height;
			public BitmapInfo(string jsVar, Int32 width, Int32 height)
			{
				JsVar = jsVar;
				Width = width;
				Height = height;
			}
		}

		/// <summary>
		/// Reads every pixel into a packed RGB array and counts how often each colour occurs.
		/// Colours seen more than twice are ranked by count to form the lookup table, and the
		/// top-ranked colour is treated as the background. The markup and the table are each base64
		/// encoded and wrapped by BuildJSVar.
		/// </summary>
		public static BitmapInfo BuildJsVar(string filePath, string varName)
		{
			// Load the bitmap and get the dimensions
			Bitmap bmp = new Bitmap(filePath);
			//Array of raw bytes for bitmap image
			byte[] uncompressedData = new byte[bmp.Width * bmp.Height * 3];
			// Create a color histogram to build a color lookup array (CLUT)
			Dictionary<int, int> histogram = new Dictionary<int, int>();
			for (int y = 0; y < bmp.Height; y++)
			{
				for (int x = 0; x < bmp.Width; x++)
				{
					Color color = bmp.GetPixel(x, y);
					int idx = (bmp.Width * y + x) * 3;
					// Colours are keyed as 24-bit integers, for example R 1, G 2, B 3 gives
					// 0x010203.
					int key = (color.R << 16) + (color.G << 8) + color.B;
					uncompressedData[idx] = color.R;
					uncompressedData[idx + 1] = color.G;
					uncompressedData[idx + 2] = color.B;
					if (!histogram.ContainsKey(key)) histogram.Add(key, 1);
					else histogram[key]++;
				}
			}
			// Sort the colors by frequency 
			List<KeyValuePair<int, int>> sorted = new List<KeyValuePair<int, int>>();
			foreach (var color in histogram.Keys)
			{
				KeyValuePair<int, int> c = new KeyValuePair<int, int>(color, histogram[color]);
				// Colours seen once or twice never enter the table, so the encoder always writes
				// them as raw RGB.
				if (c.Value > 2)
				{
					int i = 0;
					// Insertion before the first strictly smaller count keeps the list in
					// descending order, and a colour whose count ties an existing one goes after
					// it.
					while (i < sorted.Count) { if (c.Value > sorted[i].Value) { sorted.Insert(i, c); break; } i++; }
					if (i == sorted.Count) sorted.Add(c);
				}
			}
			// Build the cache from the 16384 most-frequently-occurring colors
			var colorCache = new Dictionary<int, UInt16>();
			var clut = new List<byte>();
			// The cap of 0x4000 entries keeps every index within the 14 bits that the single and
			// span commands hold.
			for (UInt16 i = 0; i < Math.Min(Mask.Op_Single, sorted.Count); i++)
			{
				colorCache.Add(sorted[i].Key, i);
				clut.Add((byte)(sorted[i].Key >> 16));
				clut.Add((byte)((sorted[i].Key >> 8) & 0xFF));
				clut.Add((byte)(sorted[i].Key & 0xFF));
			}
			// Create the output string
			// Without cached colours there is no background; -1 matches no colour.
			string jsVar = BuildJSVar(CompressAndEncodeIntoB64(uncompressedData, colorCache, sorted.Count > 0 ? sorted[0].Key : -1), Convert.ToBase64String(clut.ToArray()),
							varName, bmp.Width, bmp.Height);
			BitmapInfo info = new BitmapInfo(jsVar, bmp.Width, bmp.Height);
			// The table and markup are already built, so the bitmap's size is taken from it before
			// disposal and nothing reads it afterwards.
			bmp.Dispose();
			return info;
		}

		/// <summary>
		/// Produces "name = new TImage(width, height," followed by the two base64 strings as quoted
		/// JavaScript literals. Each literal is split into 100-character pieces joined with "'+"
		/// and a line break. Example: a 250-character string becomes its first character plus
		/// characters 1 to 100, then 101 to 200, then the last 49.
		/// </summary>
		private static string BuildJSVar(string b64Image, string b64ColorCache, string varName, Int32 width, Int32 height)
		{
			string b64Chunked = "'" + b64Image[0];
			// Taking at most one character, and the Math.Min in the final Substring, let an empty
			// lookup table produce an empty literal.
			string b64ClutChunked = "'" + b64ColorCache.Substring(0, Math.Min(1, b64ColorCache.Length));
			// Chunk the B64 strings
			int i = 1;
			for (i = 1; i < b64Image.Length - 100; i += 100)
			{
				b64Chunked += b64Image.Substring(i, 100);
				b64Chunked += "'+\r\n'";
			}
			b64Chunked += b64Image.Substring(i);

			for (i = 1; i < b64ColorCache.Length - 100; i += 100)
			{
				b64ClutChunked += b64ColorCache.Substring(i, 100);
				b64ClutChunked += "'+\r\n'";
			}
			b64ClutChunked += b64ColorCache.Substring(Math.Min(i, b64ColorCache.Length));

			// Now build the js code
			return string.Format("{0} = new TImage({1}, {2},\r\n{3}',\r\n{4}');",
					varName, width, height, b64Chunked, b64ClutChunked);
		}

		/// <summary>
		/// Walks the packed RGB bytes one pixel at a time. Pixels in the lookup table go to
		/// SearchForSpan, and runs of other pixels are written raw, all appended to one byte list
		/// that is base64 encoded at the end.
		/// </summary>
		private static string CompressAndEncodeIntoB64(byte[] raw, Dictionary<int, UInt16> colorCache, int backgroundRGB)
		{
			List<byte> markupStack = new List<byte>();
			// The increment clause nets to zero, so each pass moves index itself: SearchForSpan
			// sets it past the run it encoded, and the raw branch steps 3 per pixel it takes.
			for (int index = 0; index < raw.Length; index -= 3, index += 3)
			{
				byte r = raw[index];
				byte g = raw[index + 1];
				byte b = raw[index + 2];
				int rgb = (r << 16) + (g << 8) + b;
				if (colorCache.ContainsKey(rgb))
					SearchForSpan(raw, colorCache, backgroundRGB, r, g, b, rgb, ref markupStack, ref index);
				else
				{
					// Raw run: a count byte (1 to 63, top bits 00), followed by that many RGB
					// triplets. The run stops at 63 pixels or at the first cached colour, which is
					// left for the next pass of the outer loop, so the output follows the pixel
					// order.
					List<byte> spanStack = new List<byte>();
					spanStack.AddRange(new byte[] { r, g, b });
					byte pixelCounter = 1;
					index += 3;
					// Stopping at RGB_Span_Limit - 1, that is 63, keeps the count within the low 6
					// bits of the count byte.
					while (index < raw.Length && pixelCounter < RGB_Span_Limit - 1)
					{
						r = raw[index];
						g = raw[index + 1];
						b = raw[index + 2];
						rgb = (r << 16) + (g << 8) + b;
						if (colorCache.ContainsKey(rgb))
						{
							break;
						}
						spanStack.AddRange(new byte[] { r, g, b });
						pixelCounter++;
						index += 3;
					}
					// The count precedes its triplets, so a reader takes n from the count byte and
					// then 3n bytes.
					markupStack.Add(pixelCounter);
					markupStack.AddRange(spanStack);
				}
			}
			return Convert.ToBase64String(markupStack.ToArray());
		}

		/// <summary>
		/// Counts identical pixels following the one at index and writes one command for the whole
		/// run. Background runs get a 2-byte count command, while other colours get a single-pixel
		/// or a span command naming their table index. The caller's index is then moved to the
		/// first pixel not consumed.
		/// </summary>
		private static void SearchForSpan(byte[] raw, Dictionary<int, UInt16> colorCache, int backgroundRGB, byte refMsb, byte refB2,
										  byte refLsb, int rgb, ref List<byte> stack, ref int index)
		{
			int searchIndex = index + 3;
			UInt16 pixelCounter = 1;
			// If transparent
			if (rgb == backgroundRGB)
			{
				// Runs only compare exact RGB bytes, so a background run stops at the first pixel
				// of any other colour.
				while (searchIndex < raw.Length && refMsb == raw[searchIndex] &&
					   refB2 == raw[searchIndex + 1] && refLsb == raw[searchIndex + 2])
				{
					pixelCounter++;
					searchIndex += 3;
					// Capping at 0x3FFF keeps the count within 14 bits, and a longer run continues
					// as a new command on the caller's next pass.
					if (pixelCounter >= Mask.Op_Single - 1) break;
				}
				// Example: 300 background pixels, 0x12C, give the bytes 0xC1 and 0x2C.
				stack.Add((byte)(Mask.Opcode | ((pixelCounter >> 8))));
				stack.Add((byte)(pixelCounter & 0xFF));
			}
			// Not transparent
			else
			{
				while (searchIndex < raw.Length && refMsb == raw[searchIndex] &&
					   refB2 == raw[searchIndex + 1] && refLsb == raw[searchIndex + 2])
				{
					pixelCounter++;
					searchIndex += 3;
					// The span count is stored in one byte, so runs of other colours stop at 255.
					if (pixelCounter >= Mask.OneByte) break;
				}
				// Output single pixel reference command
				if (pixelCounter == 1)
				{
					// Example: a lone pixel of table index 0x1234 gives 0x52 and 0x34.
					UInt16 rgbInfo = (UInt16)(Mask.Op_Single | colorCache[rgb]);
					stack.Add((byte)(rgbInfo >> 8));
					stack.Add((byte)(rgbInfo & 0xFF));
				}
				// Output pixel repeat command
				else
				{
					// Example: ten pixels of index 5 give 0x80, 0x05 and 0x0A.
					UInt16 rgbInfo = (UInt16)(Mask.Op_Span | colorCache[rgb]);
					stack.Add((byte)(rgbInfo >> 8));
					stack.Add((byte)(rgbInfo & 0xFF));
					stack.Add((byte)pixelCounter);
				}
			}
			// searchIndex already points past the last matching pixel, so the outer loop resumes
			// exactly where this run ended.
			index = searchIndex;
		}
		#endregion

		#region -------------------------- Private Methods ---------------------------
		/// <summary>
		/// Decode a Base64 string.
		/// </summary>
		/// <param name="base64">Base64 encoded string of raw data.</param>
		/// <returns>Raw, decoded data</returns>
		private static byte[] DecodeB64(string base64)
		{
			var decodedData = new List<byte>();
			Int32 i = 0;
			Int32 pixelCount = 0;
			// pixels are triplets, rgb.  Decode three bytes at a time.
			while (i < base64.Length)
			{
				// Shift six bits, four times.
				Int64 decodedDatum = ((_base64Decoder[base64[i + 0]] << 18)
									| (_base64Decoder[base64[i + 1]] << 12)
									| (_base64Decoder[base64[i + 2]] << 6)
									| (_base64Decoder[base64[i + 3]]));
				decodedData.Add((byte)(decodedDatum >> 16)); // R
				if (base64[i + 2] != '=')
				{
					decodedData.Add((byte)((decodedDatum >> 8) & 0xFF)); // G
					if (base64[i + 3] != '=')
					{
						decodedData.Add((byte)(decodedDatum & 0xFF)); // B
					}
				}
				i = i + 4;
				pixelCount += 3;
			}
			return decodedData.ToArray();
		}

		/// <summary>
		/// Replays markup onto a bitmap, taking colours from the ranked colour list by index, the
		/// same order the encoder used to assign table indices. Pixels are placed left to right and
		/// top to bottom through SetPixel.
		/// </summary>
		private static void Decode(Bitmap test, byte[] tCompressedData, List<KeyValuePair<int, int>> sorted)
		{
			int Row = 0;
			int Column = 0;
			for (int i = 0; i < tCompressedData.Length; i++)
			{
				// The top two bits give the command and the low six bits its count or the high
				// part of a table index. i is then stepped onto the byte after it.
				int op = tCompressedData[i] & 0xC0;
				int n = tCompressedData[i] & 0x3F;
				i++;
				// Op Range RGB (always followed by 3 bytes)
				if (op == 0)
				{
					for (int k = 0; k < n; k++)
					{
						SetPixel(test, ref Row, ref Column, Color.FromArgb(tCompressedData[i], tCompressedData[i + 1], tCompressedData[i + 2]));
						i += 3;
					}
					// Steps back one because the for loop's own increment would otherwise skip the
					// next command byte.
					i--;
				}
				// Op Single CLUT Entry
				else if ((op & 0x40) != 0)
				{
					// Six bits from the command byte and eight from the next byte form the 14-bit
					// table index.
					int clutAddress = (n << 8) + tCompressedData[i];
					int rgb = sorted[clutAddress].Key;
					Color color = Color.FromArgb(rgb >> 16, (rgb >> 8) & 0xff, rgb & 0xff);
					SetPixel(test, ref Row, ref Column, color);
				}
				// Op Range CLUT span command, always followed by 1 byte
				else if ((op & 128) != 0)
				{
					int clutAddress = (n << 8) + tCompressedData[i];
					int rgb = sorted[clutAddress].Key;
					Color color = Color.FromArgb(rgb >> 16, (rgb >> 8) & 0xff, rgb & 0xff);
					// Moves past the index byte to the count byte, which gives how many times the
					// colour is painted.
					i++;
					for (int j = 0; j < tCompressedData[i]; j++)
					{
						SetPixel(test, ref Row, ref Column, color);
					}
				}
			}
		}

		/// <summary>
		/// Writes at (col, row) and then advances. On reaching the bitmap width the column wraps to
		/// 0 and the row moves down one.
		/// </summary>
		private static void SetPixel(Bitmap test, ref int row, ref int col, Color color)
		{
			test.SetPixel(col, row, color);
			col++;
			// Wrap the column and increment the row
			if (col == test.Width) { col = 0; row += 1; }
		}
		#endregion
	}


	/// <summary>
	/// Holds the communication choices made in the application and reports them together with
	/// values read from the registry.
	/// </summary>
	public class CommunicationSettingsInfo
	{
		#region Constructor
		public CommunicationSettingsInfo()
		{
			_bHCIMPresent = false;
			_bHCIMBusArbitration = false;
			_processPriorityClass = ProcessPriorityClass.Normal;
		}
		#endregion

		#region Public Properties
		public ProcessPriorityClass ProcessPriorityClass
		{
			get { return _processPriorityClass; }
			set { _processPriorityClass = value; }
		}
		public bool HCIMPresent
		{
			get { return _bHCIMPresent; }
			set { _bHCIMPresent = value; }
		}
		public bool HCIMBusArbitration
		{
			get { return _bHCIMBusArbitration; }
			set { _bHCIMBusArbitration = value; }
		}
		public string SelectedCardName
		{
			get { return _selectedCardName; }
			set { _selectedCardName = value; }
		}
		#endregion

		/// <summary>
		/// Builds the report one "label: value" line at a time. Process, version and communication
		/// values come from PelvoTia, the card name and priority come from the properties, and the
		/// HCIM arbitration line appears only when HCIM is present.
		/// </summary>
		public StringCollection GetInformation()
		{
			StringCollection sc = new StringCollection();
			sc.Add("Processor Name: " + PelvoTia.GetProcessorName());
			sc.Add("Processor Speed (mhz): " + PelvoTia.GetProcessorSpeed());
			string osName = PelvoTia.GetOSName();
			if (osName != String.Empty)
			{
				sc.Add("Operation System : " + osName);
			}
			String insiteVersion, insiteBuild;
			PelvoTia.GetInsiteVersion(out insiteVersion, out insiteBuild);
			sc.Add("Insite Version: " + insiteVersion);
			sc.Add("Insite Build: " + insiteBuild);
			// Starts at zero, so the report shows 0.00 when no sleep factor is stored, since
			// GetSleepDelayFromRegistry leaves the value unchanged then.
			float fDelayIncreaseFactor = 0.0f;
			PelvoTia.GetSleepDelayFromRegistry(ref fDelayIncreaseFactor);
			sc.Add("Sleep Increase Factor: " + String.Format("{0:F2}", fDelayIncreaseFactor));
			sc.Add("Delay Between Commands (ms) : " + PelvoTia.GetDelayBetweenCommandsSelectionFromRegistry());
			sc.Add("Communication Card : " + _selectedCardName);
			sc.Add("Voltage Setting (V): " + PelvoTia.GetVoltageSelectionFromRegistry());
			// A stored value of 0 reads as Small, and every other value reads as Large.
			sc.Add("Surface Card Signal Size: " + (PelvoTia.GetSurfaceCardSignalSizeSelectionFromRegistry() == 0 ? "Small" : "Large"));
			String pri = "";
			// Two priorities get friendlier labels, and every other priority prints its enum name.
			if (_processPriorityClass == ProcessPriorityClass.AboveNormal)
			{
				pri = "Above Normal";
			}
			else if (_processPriorityClass == ProcessPriorityClass.High)
			{
				pri = "Highest";
			}
			else
			{
				pri = _processPriorityClass.ToString();
			}
			sc.Add("Process Priority During Communications: " + pri);

			// Display HCIM information
			if (_bHCIMPresent)
			{
				// Only written when HCIM is present, since arbitration has no meaning without it.
				sc.Add("HCIM Bus Arbitration: " + (_bHCIMBusArbitration ? "Enabled" : "Disabled"));
			}

			return sc;
		}

		#region Private member variables
		private ProcessPriorityClass _processPriorityClass;
		private bool _bHCIMPresent;
		private bool _bHCIMBusArbitration;
		private string _selectedCardName;
		#endregion
	}	// END:	class CommunicationSettingsInfo	{

	/// <summary>
	/// Converts values between units of one ADI unit type, using the AdiDB given at construction to
	/// look up unit options and their conversion info. Dispose does nothing.
	/// </summary>
	public class CUnitConversion : IDisposable
	{
		#region Constructor
		public CUnitConversion(AdiDB adi)
		{
			m_adi = adi;
		}
		#endregion

		#region Implementation of IDisposable
		#region Methods
		public void Dispose() { }
		#endregion
		#endregion

		#region Public Methods
		/// <summary>
		/// Wraps the array overload for a single value. A null unit name returns false at once.
		/// </summary>
		public Boolean ConvertADIToADI(Double dataValueIn, String InUnit, Int32 ADIUnitType, ref double dataOut, String OutUnit)
		{
			bool retVal = false;
			double[] dataValueInArray = new double[] { dataValueIn };
			double[] dataOutArray = new double[1];
			// -999.25 is preset, so that value is what a caller sees whenever the conversion
			// fails.
			dataOut = -999.25;
			if (InUnit != null && OutUnit != null)
			{
				retVal = ConvertADIToADI(dataValueInArray, InUnit, ADIUnitType, ref dataOutArray, OutUnit);
				if (retVal)
					dataOut = dataOutArray[0];
				return retVal;
			}
			return retVal;
		}
		/// <summary>
		/// Converts in two steps, first into the type's base unit from InUnit and then out to
		/// OutUnit. False is returned if either unit name is not an option of the type, and dataOut
		/// is then left untouched.
		/// </summary>
		public Boolean ConvertADIToADI(Double[] dataValueIn, String InUnit, Int32 ADIUnitType, ref Double[] dataOut, String OutUnit)
		{
			bool retVal = false;
			if (InUnit != null && OutUnit != null)
			{
				double[] tempData = new double[dataValueIn.Length];
				if (ConvertToADIBaseUnit(dataValueIn, InUnit, ADIUnitType, ref tempData)
					&& ConvertToADIDerivedUnit(tempData, OutUnit, ADIUnitType, ref dataOut))
					retVal = true;
			}
			return retVal;
		}
		public Boolean ConvertToADIBaseUnit(Double dataValueIn, String ADIUnit, Int32 ADIUnitType, ref Double dataOut)
		{
			double[] dataValueInArray = new double[] { dataValueIn };
			double[] dataOutArray = new double[1];
			dataOut = -999.25;
			bool retVal = ConvertToADIBaseUnit(dataValueInArray, ADIUnit, ADIUnitType, ref dataOutArray);
			if (retVal)
				dataOut = dataOutArray[0];
			return retVal;
		}
		/// <summary>
		/// Finds the unit's option index, then its option name, loads the conversion into
		/// aUnitInfo, and applies ToBase to each value. An unknown unit or an empty option name
		/// returns false and leaves dataOut as it was.
		/// </summary>
		public Boolean ConvertToADIBaseUnit(Double[] dataValueIn, String ADIUnit, Int32 ADIUnitType, ref Double[] dataOut)
		{
			bool retVal = false;
			AdiUnitInfo aUnitInfo = new AdiUnitInfo(m_adi.QueryUnitTypeName(ADIUnitType));

			int optionIndex = FindUnitOption(ADIUnit, ADIUnitType);
			if (optionIndex > -1)
			{
				String optionName = m_adi.QueryUnitOptionName(ADIUnitType, optionIndex, false);
				if (optionName != "")
				{
					m_adi.QueryUnitInfo(aUnitInfo, optionName);
					dataOut = new double[dataValueIn.Length];
					for (int i = 0; i < dataValueIn.Length; ++i)
						dataOut[i] = aUnitInfo.ToBase(dataValueIn[i]);
					retVal = true;
				}
			}
			return retVal;
		}

		public Boolean ConvertToADIDerivedUnit(Double dataValueIn, String ADIUnit, Int32 ADIUnitType, ref Double dataOut)
		{
			dataOut = -999.25;
			double[] dataValueInArray = new double[] { dataValueIn };
			double[] dataOutArray = new double[1];
			bool retVal = ConvertToADIDerivedUnit(dataValueInArray, ADIUnit, ADIUnitType, ref dataOutArray);
			if (retVal)
				dataOut = dataOutArray[0];
			return retVal;
		}

		public Boolean ConvertToADIDerivedUnit(Double[] dataValueIn, String ADIUnit, Int32 ADIUnitType, ref Double[] dataOut)
		{
			// Six decimal places are requested by default.
			return ConvertToADIDerivedUnit(dataValueIn, ADIUnit, ADIUnitType, 6, ref dataOut);
		}
		/// <summary>
		/// Converts from the base unit and rounds each result to a decimal place count chosen by
		/// CalcCurrentDecPlaces from the absolute value of decimalPlaces. The rounding is done by
		/// formatting with F and parsing back, for example 3.14159 with F2 giving "3.14" and then
		/// 3.14. Formatting and parsing both use the current culture, so the round trip agrees.
		/// </summary>
		public Boolean ConvertToADIDerivedUnit(Double[] dataValueIn, String ADIUnit, Int32 ADIUnitType, Int32 decimalPlaces, ref Double[] dataOut)
		{
			bool retVal = false;
			AdiUnitInfo aUnitInfo = new AdiUnitInfo(m_adi.QueryUnitTypeName(ADIUnitType));

			int optionIndex = FindUnitOption(ADIUnit, ADIUnitType);
			if (optionIndex > -1)
			{
				String optionName = m_adi.QueryUnitOptionName(ADIUnitType, optionIndex, false);
				if (optionName != "")
				{
					m_adi.QueryUnitInfo(aUnitInfo, optionName);
					int decPlaces = aUnitInfo.CalcCurrentDecPlaces(Math.Abs(decimalPlaces));
					String strFormat = String.Format("F{0}", decPlaces);
					dataOut = new double[dataValueIn.Length];
					for (int i = 0; i < dataValueIn.Length; ++i)
					{
						String strConverted = aUnitInfo.FromBase(dataValueIn[i]).ToString(strFormat);
						dataOut[i] = Double.Parse(strConverted);
					}
					retVal = true;
				}
			}
			return retVal;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Returns the position of the first option whose name equals ADIUnit, or -1 when there is
		/// none or the type has no options.
		/// </summary>
		private Int32 FindUnitOption(String ADIUnit, Int32 ADIUnitType)
		{
			int retVal = -1;
			// Determine the option index value needed.
			List<String> aUnitOptions = new List<String>();
			aUnitOptions = m_adi.QueryUnitOptionsByType(ADIUnitType, false);
			if (aUnitOptions != null && aUnitOptions.Count > 0)
			{
				for (int index = 0; index < aUnitOptions.Count; ++index)
				{
					if (aUnitOptions[index].CompareTo(ADIUnit) == 0)
					{
						retVal = index;
						break;
					}
				}
			}
			return retVal;
		}
		#endregion

		#region Private Member Variables
		private AdiDB m_adi;
		#endregion
	}
	/// <summary>
	/// Static helpers that read the install's settings. They live in the registry under
	/// HKEY_LOCAL_MACHINE (see the README for each key and value) and in clientconfiguration.xml
	/// in the install folder.
	/// </summary>
	public static class PelvoTia
	{
		/// <summary>
		/// All keys below are read under HKEY_LOCAL_MACHINE through ReadSetting.
		/// </summary>
		private const string InsiteKey = @"Software\Elneto\INSITE";
		private const string InsiteCommunicationKey = @"Software\Elneto\INSITE\Communication Settings";
		private const string StarCommunicationKey = @"Software\Elneto\staR\Configuration";
		private const string ProcessorKey = @"HARDWARE\DESCRIPTION\System\CentralProcessor\0";

		/// <summary>Values of the "Function Trace" setting read by StackTraceFilter.</summary>
		public enum StackTraceLogMode
		{
			FunctionName = 0,
			CompleteFunctionOverload = 1
		}

		/// <summary>
		/// Convert.ToString turns a missing value into an empty string rather than null.
		/// </summary>
		public static string GetInsitePath() { return Convert.ToString(ReadSetting(InsiteKey, "Install Path")); }

		public static string GetDownholeSoftwareFilePath() { return Convert.ToString(ReadSetting(InsiteKey, "Downhole Software Path")); }

		/// <summary>The staR configuration key where staR is installed, else the main install's.</summary>
		public static string GetCommunicationSettingRegistryPathForInsiteOrStar()
		{
			// Only the existence of the staR key is checked, and the opened key is disposed at
			// once.
			using (RegistryKey star = Registry.LocalMachine.OpenSubKey(StarCommunicationKey))
			{
				return star != null ? StarCommunicationKey : InsiteCommunicationKey;
			}
		}

		/// <summary>Major.minor of the installed version, e.g. 7.4 for V7.4.10; unchanged when none is set.</summary>
		public static void GetElnetoVersion(ref float version)
		{
			string installed = ReadSetting(InsiteKey, "Version") as string;
			if (!String.IsNullOrEmpty(installed))
			{
				InsiteVersion parsed = new InsiteVersion(installed, 0);
				// Parsing with the invariant culture keeps the dot as the separator whatever the
				// user's locale.
				version = float.Parse(parsed.Major + "." + parsed.Minor, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public static void GetInsiteVersion(out string version, out string build)
		{
			version = Convert.ToString(ReadSetting(InsiteKey, "Version"));
			build = Convert.ToString(ReadSetting(InsiteKey, "Build"));
		}

		public static string GetProcessorName() { return Convert.ToString(ReadSetting(ProcessorKey, "ProcessorNameString")); }

		/// <summary>
		/// A missing value gives 0, since Convert.ToInt32 turns null into 0; the same holds for the
		/// other integer readers below.
		/// </summary>
		public static int GetProcessorSpeed() { return Convert.ToInt32(ReadSetting(ProcessorKey, "~MHz")); }

		/// <summary>String.Empty when the name is unknown.</summary>
		public static string GetOSName() { return Convert.ToString(ReadSetting(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName")); }

		/// <summary>Leaves factor unchanged when no factor is set.</summary>
		public static void GetSleepDelayFromRegistry(ref float factor)
		{
			object setting = ReadSetting(GetCommunicationSettingRegistryPathForInsiteOrStar(), "Sleep Delay Factor");
			// A string value is parsed with the invariant culture, while a numeric registry value
			// is converted directly.
			if (setting != null) factor = Convert.ToSingle(setting, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static int GetDelayBetweenCommandsSelectionFromRegistry() { return Convert.ToInt32(ReadSetting(GetCommunicationSettingRegistryPathForInsiteOrStar(), "Delay Between Commands")); }

		public static int GetVoltageSelectionFromRegistry() { return Convert.ToInt32(ReadSetting(GetCommunicationSettingRegistryPathForInsiteOrStar(), "Voltage")); }

		/// <summary>0 means Small; any other value means Large.</summary>
		public static int GetSurfaceCardSignalSizeSelectionFromRegistry() { return Convert.ToInt32(ReadSetting(GetCommunicationSettingRegistryPathForInsiteOrStar(), "Surface Card Signal Size")); }

		/// <summary>
		/// The element at position currentOrder[i] goes to position newOrder[i]; positions that are
		/// not named keep their element. For example {a, b, c} with {0, 1, 2} and {2, 0, 1} gives
		/// {b, c, a}.
		/// </summary>
		public static T[] ReorderArray<T>(T[] array, int[] currentOrder, int[] newOrder)
		{
			// Cloning first lets unnamed positions keep their elements and leaves the input array
			// unchanged. newOrder must be at least as long as currentOrder. If two entries name
			// the same target, the later one wins.
			T[] reordered = (T[])array.Clone();
			for (int i = 0; i < currentOrder.Length; i++)
			{
				reordered[newOrder[i]] = array[currentOrder[i]];
			}
			return reordered;
		}

		/// <summary>
		/// The network adapter named in clientconfiguration.xml in the install folder, as
		/// &lt;ClientConfiguration&gt;&lt;NetworkAdapter&gt;name&lt;/NetworkAdapter&gt;&lt;/ClientConfiguration&gt;;
		/// String.Empty when none is named.
		/// </summary>
		public static string GetSelectedAdapter()
		{
			string file = GetInsitePath() + @"\clientconfiguration.xml";
			// A missing file yields an empty name instead of an exception, but a file that is not
			// well-formed XML still throws from Load.
			if (!System.IO.File.Exists(file)) return String.Empty;
			System.Xml.XmlDocument configuration = new System.Xml.XmlDocument();
			configuration.Load(file);
			System.Xml.XmlNode adapter = configuration.SelectSingleNode("/ClientConfiguration/NetworkAdapter");
			return adapter == null ? String.Empty : adapter.InnerText.Trim();
		}

		/// <summary>A value under HKEY_LOCAL_MACHINE, or null when the key or value is missing.</summary>
		private static object ReadSetting(string subKey, string name)
		{
			// OpenSubKey with one argument opens the key read-only, and the key is closed once the
			// value has been read.
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey))
			{
				return key == null ? null : key.GetValue(name);
			}
		}
	}
}
