/*
 * Parses the machine virtual-registry data held in a memory stream. A header gives the entry
 * count, and that many entry records are read back to back from the same stream. The stream
 * position after the last record becomes the base that every name and value offset is added to.
 * Each entry that has value data is then visited: its name and value bytes are fetched by seeking,
 * and a typed value object is built from the registry kind.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Microsoft.Win32;


namespace PelraVio.AppV
{
    class MachineVirtualRegistryData 
    {
        private MachineVirtualRegistryDataHeader header;
        private List<MachineVirtualRegistryEntry> entryBlocks;
        /// <summary>
        /// Initializes a new instance of the <see cref="MachineVirtualRegistryData"/> class.
        /// </summary>
        /// <param name="dataStream">The data stream.</param>
        public MachineVirtualRegistryData(MemoryStream dataStream)
        {
            entryBlocks = new List<MachineVirtualRegistryEntry>();
            ReadSection(dataStream);
        }

        /// <summary>
        /// Reads the section.
        /// </summary>
        /// <param name="dataStream">The data stream.</param>
        private void ReadSection(MemoryStream dataStream)
        {
            BinaryReader fileReader = new BinaryReader(dataStream);

            header = new MachineVirtualRegistryDataHeader(fileReader);
            for (int i = 0; i < header.EntryCount; i++)
            {
                MachineVirtualRegistryEntry entry = new MachineVirtualRegistryEntry(dataStream);
                entryBlocks.Add(entry);
            }
            // Taken after the entry table, so NameOffset and ValueDataOffset count from the end of
            // the table. For example, if the table ends at 200 and NameOffset is 16, the name is
            // read at 216.
            long startPos = dataStream.Position;
            
            VirtualRegistryEntryValue vrValue;
            foreach (MachineVirtualRegistryEntry entry in entryBlocks)
            {
                vrValue = null;
                // Entries without values, or with a zero data size, are skipped and cause no seek.
                if (entry.HasValues && entry.ValueDataSize > 0)
                {
                    fileReader.BaseStream.Seek(startPos + entry.NameOffset, SeekOrigin.Begin);
                    byte[] nameBuffer = fileReader.ReadBytes(entry.NameSize);
                    // NameSize is a byte count decoded as UTF-16, so 10 bytes give a 5-character
                    // name.
                    string valueName = System.Text.Encoding.Unicode.GetString(nameBuffer, 0, nameBuffer.Length);

                    fileReader.BaseStream.Seek(startPos + entry.ValueDataOffset, SeekOrigin.Begin);

                    byte[] valueBuffer = fileReader.ReadBytes(entry.ValueDataSize);
                    // The three string kinds share one string wrapper. Kinds not listed here leave
                    // vrValue null.
                    switch (entry.ValueType)
                    {
                        case RegistryValueKind.ExpandString:
                        case RegistryValueKind.MultiString:
                        case RegistryValueKind.String:
                            {
                                vrValue = new VirtualRegistryEntryStringValue(valueBuffer);
                                break;
                            }
                        case RegistryValueKind.Binary:
                            {
                                vrValue = new VirtualRegistryEntryBinaryValue(valueBuffer);
                                break;
                            }
                        case RegistryValueKind.DWord:
                            {
                                vrValue = new VirtualRegistryEntryDWordValue(valueBuffer);
                                break;
                            }
                    }
                }
            }
            // Closing the BinaryReader also closes dataStream, so callers can't read that stream
            // afterwards.
            fileReader.Close();
        }
    }
}
