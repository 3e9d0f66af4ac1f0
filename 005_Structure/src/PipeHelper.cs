/*
 * Turns lamp data into a binary message of length-prefixed parts and parses such messages back
 * into offset records. Each part is laid out as [total length][name field][number][value
 * length][value][sub-part count][sub-parts], with every integer written by BitConverter in the
 * platform's byte order. A 48-byte header goes in front of the parts. BuildLampMessage builds the
 * body from CreatePart calls first and prepends CreateHeader's output last, because the header
 * stores the body size. GetParts walks the body and recurses through GetSubParts, storing absolute
 * offsets in Part objects that GetString, GetDouble and GetInt then read from the same array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Pipes;
using System.Security.Principal;
using System.ComponentModel;
using StructureEnums;

namespace Structure {
  public class PipeHelper {
    public static List<Part> GetParts(byte[] message) {
      UnicodeEncoding encoding = new UnicodeEncoding();
      List<Part> parts = new List<Part>();
      // Parsing stops at the total length declared at header offset 16 or at the array end,
      // whichever is smaller, so bytes past the declared length are ignored.
      int partsLength = Math.Min(BitConverter.ToInt32(message, 16), message.Length);
      // Parts begin right after the 48-byte header that CreateHeader writes.
      int currentIndex = 48;
      while (currentIndex + 4 < partsLength) {
        int length = BitConverter.ToInt32(message, currentIndex);
        // The length counts its own 4 bytes. A zero length would leave currentIndex unchanged and
        // loop forever, and an oversized one would run past the array.
        if (length <= 0 || length > message.Length - currentIndex)
          throw new ArgumentException("Invalid part length.", "message");

        Part part = new Part();

        // The name field's length covers a 4-byte char count plus the UTF-16 bytes. For "Name" the
        // field holds 12, so partNameLength is 8 and the name occupies currentIndex+12 to
        // currentIndex+19.
        int partNameLength = BitConverter.ToInt32(message, currentIndex + 4) - 4; //- 4 to eliminate Length
        int oldPartIndex = BitConverter.ToInt32(message, currentIndex + 8);
        // Works out to currentIndex + 20 + partNameLength, skipping the number and the
        // value-length int. For "Name" the value starts at currentIndex+28.
        part.ValueStartIndex = currentIndex + 4 + 8 + partNameLength +4 + 4; //Length + (Length + Key) + valueLenght
        part.Number = BitConverter.ToInt32(message, currentIndex + 4 + 8 + partNameLength);
        part.PartName = encoding.GetString(message, currentIndex + 12, partNameLength);



        part.StartIndex = currentIndex;
        part.PartLength = length;
        part.ValueLength = BitConverter.ToInt32(message, currentIndex + 12 + partNameLength + 4);
        
        // The 4 bytes right after the value hold the sub-part count, so nested parts start past
        // them.
        part.StartIndexSubParts = part.ValueStartIndex + part.ValueLength + 4;
        part.SubParts = GetSubParts(message, part);
        parts.Add(part);

        currentIndex += length;
      }
      return parts;
    }

    private static List<Part> GetSubParts(byte[] message, Part part) {
      List<Part> subParts = new List<Part>();
      UnicodeEncoding encoding = new UnicodeEncoding();

      int valueStartIndex = part.StartIndexSubParts;

      // The sub-part count sits directly after the parent's value bytes. With zero, the loop is
      // skipped and an empty list is returned.
      int subPartNumber = BitConverter.ToInt32(message, part.ValueStartIndex + part.ValueLength);
      for (int i = 0; i < subPartNumber; i++) {
        Part subPart = new Part();
        subPart.StartIndex = valueStartIndex;
        // Sub-parts reuse the top-level layout, so the same offsets (+4 name field, +12 name text)
        // apply relative to each sub-part's start.
        subPart.PartLength = BitConverter.ToInt32(message, valueStartIndex);
        if (subPart.PartLength <= 0 || subPart.PartLength > message.Length - valueStartIndex)
          throw new ArgumentException("Invalid part length.", "message");

        int partNameLength = BitConverter.ToInt32(message, subPart.StartIndex + 4) - 4;
        subPart.PartName = encoding.GetString(message, subPart.StartIndex + 12, partNameLength);
        subPart.Number = BitConverter.ToInt32(message, subPart.StartIndex + 12 + partNameLength);
        subPart.ValueStartIndex = subPart.StartIndex + 12 + partNameLength + 4 + 4;
        subPart.ValueLength = BitConverter.ToInt32(message, subPart.StartIndex + 12 + partNameLength + 4);
        subPart.StartIndexSubParts = subPart.ValueStartIndex + subPart.ValueLength + 4;
        // Recursion depth follows the nesting depth in the message.
        subPart.SubParts = GetSubParts(message, subPart);       
        
        // Sibling sub-parts sit back to back, so the next one starts one full PartLength later.
        valueStartIndex += subPart.PartLength;
        subParts.Add(subPart);
      }
      return subParts;
    }

    /// <summary>
    /// valueStartIndex and valueLength are meant to come from a Part. String values carry a 4-byte
    /// char-count prefix, which is skipped and subtracted from the length before decoding the
    /// UTF-16 bytes.
    /// </summary>
    public static string GetString(byte[] message, int valueStartIndex, int valueLength) {
      UnicodeEncoding encoding = new UnicodeEncoding();
      string result = encoding.GetString(message, valueStartIndex + 4, valueLength - 4);
      return result;
    }

    /// <summary>
    /// Reads 8 bytes at the value start, matching the double overload of CreatePart.
    /// </summary>
    public static double GetDouble(byte[] message, int valueStartIndex) {
      return BitConverter.ToDouble(message, valueStartIndex);
    }

    public static int GetInt(byte[] message, int valueStartIndex) {
      return BitConverter.ToInt32(message, valueStartIndex);
    }

    /// <summary>
    /// The prefix is the char count, not the byte count. "Lamp" gives 4 followed by 8 UTF-16 bytes.
    /// </summary>
    private static byte[] GetStringBytes(string input) {
      List<byte> bytes = new List<byte>(new UnicodeEncoding().GetBytes(input));
      bytes.InsertRange(0, BitConverter.GetBytes(input.Length));
      
      return bytes.ToArray();
    }

    /// <summary>
    /// Adds a byte-count prefix over the char count and text. For "Lamp" that is 4 + 8 = 12, which
    /// is why the parser subtracts 4 to get the text length.
    /// </summary>
    private static byte[] GetPartNameBytes(string input) {
      List<byte> bytes = new List<byte>(GetStringBytes(input));
      bytes.InsertRange(0, BitConverter.GetBytes(bytes.Count));
      return bytes.ToArray();
    }

    /// <summary>
    /// After the name field it adds the number, the value length, the prefixed string and a zero
    /// sub-part count. The leading total gets +4 so it counts itself, as GetParts expects when it
    /// advances by this length.
    /// </summary>
    public static byte[] CreatePart(string partName, int number, string value) {
      List<byte> valueBytes = new List<byte>(GetPartNameBytes(partName));
      valueBytes.AddRange(BitConverter.GetBytes(number));
      
      byte[] value2 = GetStringBytes(value);
      valueBytes.AddRange(BitConverter.GetBytes(value2.Length));
      
      valueBytes.AddRange(value2);

      valueBytes.AddRange(BitConverter.GetBytes((int)0)); //SubParts
      valueBytes.InsertRange(0, BitConverter.GetBytes(valueBytes.Count + 4));

      return valueBytes.ToArray();
    }

    /// <summary>
    /// Each array in parts is appended as is, so it must already be a complete part, such as the
    /// output of another CreatePart. A null list writes a zero count, like the overload without
    /// sub-parts.
    /// </summary>
    public static byte[] CreatePart(string partName, int number, string value, List<byte[]> parts) {
      List<byte> valueBytes = new List<byte>(GetPartNameBytes(partName));
      valueBytes.AddRange(BitConverter.GetBytes(number));

      byte[] value2 = GetStringBytes(value);
      valueBytes.AddRange(BitConverter.GetBytes(value2.Length));

      valueBytes.AddRange(value2);

      if (parts != null) {
        valueBytes.AddRange(BitConverter.GetBytes(parts.Count));
        foreach (byte[] part in parts) {
          valueBytes.AddRange(part);
        }
      } else {
        valueBytes.AddRange(BitConverter.GetBytes((int)0)); //SubParts
      }
      valueBytes.InsertRange(0, BitConverter.GetBytes(valueBytes.Count + 4));

      return valueBytes.ToArray();
    }

    public static byte[] CreatePart(string partName, int number, double value) {
      List<byte> valueBytes = new List<byte>(GetPartNameBytes(partName));
      valueBytes.AddRange(BitConverter.GetBytes(number));
      // A double is always 8 bytes, so the value-length field holds 8.
      byte[] value2 = BitConverter.GetBytes(value);
      valueBytes.AddRange(BitConverter.GetBytes(value2.Length));
      valueBytes.AddRange(value2);
      valueBytes.AddRange(BitConverter.GetBytes((int)0)); //SubParts
      valueBytes.InsertRange(0, BitConverter.GetBytes(valueBytes.Count + 4));

      return valueBytes.ToArray();
    }

    /// <summary>
    /// The length field holds the element count, followed by 8 bytes per element. Three doubles
    /// give a count of 3 and 24 value bytes.
    /// </summary>
    public static byte[] CreatePart(string partName, int number, double[] value) {
      List<byte> valueBytes = new List<byte>(GetPartNameBytes(partName));
      valueBytes.AddRange(BitConverter.GetBytes(number));
      valueBytes.AddRange(BitConverter.GetBytes(value.Length));
      for (int i = 0; i < value.Length; i++)
        valueBytes.AddRange(BitConverter.GetBytes(value[i]));
      valueBytes.AddRange(BitConverter.GetBytes((int)0)); //SubParts
      valueBytes.InsertRange(0, BitConverter.GetBytes(valueBytes.Count + 4));

      return valueBytes.ToArray();
    }

    public static byte[] CreatePart(string partName, int number, int value) {
      List<byte> valueBytes = new List<byte>(GetPartNameBytes(partName));
      valueBytes.AddRange(BitConverter.GetBytes(number));
      byte[] value2 = BitConverter.GetBytes(value);
      valueBytes.AddRange(BitConverter.GetBytes(value2.Length));
      valueBytes.AddRange(value2);
      valueBytes.AddRange(BitConverter.GetBytes((int)0)); //SubParts
      valueBytes.InsertRange(0, BitConverter.GetBytes(valueBytes.Count + 4));

      return valueBytes.ToArray();
    }

    /// <summary>
    /// The bytes are copied without a prefix, so the value length equals value.Length.
    /// </summary>
    public static byte[] CreatePart(string partName, int number, byte[] value) {
      List<byte> valueBytes = new List<byte>(GetPartNameBytes(partName));
      valueBytes.AddRange(BitConverter.GetBytes(number));
    
      valueBytes.AddRange(BitConverter.GetBytes(value.Length));
      valueBytes.AddRange(value);
      valueBytes.AddRange(BitConverter.GetBytes((int)0)); //SubParts
      valueBytes.InsertRange(0, BitConverter.GetBytes(valueBytes.Count + 4));

      return valueBytes.ToArray();
    }

    /// <summary>
    /// Reads fixed offsets 0–47. Throws if the message is shorter than the 48-byte header.
    /// </summary>
    public static Header GetHeader(byte[] message) {
      List<byte> bytes = new List<byte>(message);
      Header header = new Header {
        Preamble = bytes.GetRange(0, 16).ToArray(),
        MessageLength = BitConverter.ToInt32(message, 16),
        Type = BitConverter.ToInt32(message, 20),
        Version = BitConverter.ToInt32(message, 24),
        CheckSum = bytes.GetRange(28, 16).ToArray(),
        PartCount = BitConverter.ToInt32(message, 44)
      };
      return header;
    }

    /// <summary>
    /// Header layout: 16-byte preamble, total length (body + 48), type, version 1, 16 zero bytes at
    /// offset 28 that GetHeader reads as CheckSum, and the part count at offset 44.
    /// </summary>
    public static byte[] CreateHeader(byte[] messageBody, int messageType, int partCount) {
      List<byte> bytes = new List<byte>(48) {
        0x55, 0x55, 0x55, 0x55, 
        0x55, 0x55, 0x55, 0x55, 
        0x55, 0x55, 0x55, 0x55, 
        0xff, 0xff, 0xff, 0xff 
      };
      bytes.AddRange(BitConverter.GetBytes((int)(messageBody.Length + 48)));
      bytes.AddRange(BitConverter.GetBytes(messageType));
      bytes.AddRange(BitConverter.GetBytes(1));
      bytes.AddRange(BitConverter.GetBytes((Int64)0));
      bytes.AddRange(BitConverter.GetBytes((Int64)0));
      bytes.AddRange(BitConverter.GetBytes(partCount));
      return bytes.ToArray();
    }

    /// <summary>
    /// partCount is raised once for every appended part, so the header count matches the number of
    /// top-level parts in the body.
    /// </summary>
    public static byte[] BuildLampMessage(LampGeometry lamp) {
      int partCount = 0;
      List<byte> parts = new List<byte>(CreatePart("Entity", 0, "Lamp"));
      partCount++;
      parts.AddRange(CreatePart("EntityVersion", 0, 1));
      partCount++;
      parts.AddRange(CreatePart("Name", 0, lamp.GetName(0)));
      partCount++;
      // The untranslated name always goes out as number 0. Each translation key then adds another
      // Name part numbered by that key.
      if (lamp.Name != null && lamp.Name.Translations != null) {
        foreach (int i in lamp.Name.Translations.Keys) {
          parts.AddRange(CreatePart("Name", i, lamp.GetName(i)));
          partCount++;
        }
      }

      parts.AddRange(CreatePart("Description", 0, lamp.GetDescription(0)));
      partCount++;
      if (lamp.Description != null && lamp.Description.Translations != null) {
         foreach (int i in lamp.Description.Translations.Keys) {
          parts.AddRange(CreatePart("Description", i, lamp.GetDescription(i)));
          partCount++;
        }
      }
      
      parts.AddRange(CreatePart("GTIN", 0, lamp.EanGtin));
      partCount++;
      parts.AddRange(CreatePart("ILCOS", 0, lamp.LampData.ILCOS));
      partCount++;
      parts.AddRange(CreatePart("CRI", 0, lamp.LampData.ColorIndex));
      partCount++;
      parts.AddRange(CreatePart("Manufacturer", 0, lamp.LampData.Manufacturer));
      partCount++;
      parts.AddRange(CreatePart("LifeTime", 0, lamp.LampData.LifeTime));
      partCount++;

      if (lamp.LampMFs != null) {
        int i = 0;
        foreach (LampMF lampMF in lamp.LampMFs) {
          // LampMF parts are numbered by their position in the list. Each holds burning time,
          // lumen maintenance factor and survival factor in that order.
          parts.AddRange(CreatePart("LampMF", i, new double[] { lampMF.BurningTime, lampMF.LumenMaintenanceFactor, lampMF.SurvivalFactor }));
          i++;
          partCount++;
        }
      }

      parts.AddRange(CreatePart("Power", 0, lamp.LampData.Power));
      partCount++;
      parts.AddRange(CreatePart("Voltage", 0, lamp.LampData.Voltage));
      partCount++;
      parts.AddRange(CreatePart("Flux", 0, lamp.LampData.Flux));
      partCount++;
      parts.AddRange(CreatePart("Socket", 0, lamp.LampData.SocketType));
      partCount++;

      // The header is built after the body because its length field depends on the body size, then
      // inserted at index 0 with message type 2000.
      byte[] header = CreateHeader(parts.ToArray(), 2000, partCount);
      parts.InsertRange(0, header);

      return parts.ToArray();
    }
  }

  /// <summary>
  /// Holds one parsed part. All indexes are absolute offsets into the message array, not relative
  /// to the parent part.
  /// </summary>
  public class Part {
    public string PartName { get; set; }
    public int Number { get; set; }
    public int StartIndex { get; set; }
    public int ValueStartIndex { get; set; }
    public int PartLength { get; set; }
    public int StartIndexSubParts { get; set; }
    public List<Part> SubParts { get; set; }
    public int ValueLength { get; set; }

  }

  /// <summary>
  /// Mirrors the 48-byte header. Preamble and CheckSum are copies of their 16-byte ranges.
  /// </summary>
  public class Header {
    public byte[] Preamble { get; set; }
    public int MessageLength { get; set; }
    public int Type { get; set; }
    public int Version { get; set; }
    public byte[] CheckSum { get; set; }
    public int PartCount { get; set; }
  }

}
