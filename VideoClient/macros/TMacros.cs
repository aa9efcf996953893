/*
 * Converts macros between their compiled byte form, an editable command list and XML, and decodes
 * related binary lists. Disasm reads CompiledMacros into macros_id, caption and CommandList. Asm
 * does the reverse, packing them into CompiledMacros, and Load fills CompiledMacros from incoming
 * data. setCompiledMacrosSize keeps a single buffer that only grows, with CompiledMacrosSize
 * marking how many of its bytes are valid. Separate static helpers decode macro header lists and
 * encode or decode event records.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using packetParser;
using commonUtils;
using Connections;

namespace macros
{
    public class TMacros
    {
        public string caption;
        public ArrayList CommandList;

        public int macros_id;

        /// <summary>
        /// The array may be longer than the macro it holds; only the first CompiledMacrosSize bytes
        /// are meaningful.
        /// </summary>
        public byte[] CompiledMacros;
        public int CompiledMacrosSize;

        private int bufsize;

        private const int ДЛИНА_НУЛЕВОГО_ПАКЕТА = 1;

        public TMacros()
        {
            CommandList = new ArrayList();

            macros_id = -1;
            caption = "";

            CompiledMacrosSize = 0;
            bufsize = 0;
        }

        /// <summary>
        /// Each record is a 4-byte id and a 4-byte length, read in the machine's byte order,
        /// followed by a caption of that length. Decoding stops when fewer than 8 bytes remain or
        /// when a length does not fit. For example, 20 bytes holding id, length 5 and 5 caption
        /// bytes produce one header, and the remaining 7 bytes are ignored.
        /// </summary>
        unsafe public static void DecodeMacrosList(List<SMacrosHeader> MacrosList, byte[] data, int datasize)
        {
            int cur_offset = 0;
            MacrosList.Clear();

            // A packet of exactly this length is treated as an empty list.
            if (datasize == ДЛИНА_НУЛЕВОГО_ПАКЕТА)
                return;

            if (datasize > data.Length)
                datasize = data.Length;

            while (datasize >= 8)
            {
                SMacrosHeader mh = new SMacrosHeader();
                int length = 0;

                fixed (byte* d = &data[cur_offset])
                {
                    mh.macros_id = *(int*)(d);
                    length = *(int*)(d + 4);
                }

                cur_offset += 8;
                datasize -= 8;

                // A negative or too-large length ends decoding, but keeps every header read so
                // far.
                if (length < 0 || length > datasize)
                    break;

                if (length > 0)
                    mh.caption = DominationEncoding.GetString1251(data, cur_offset, cur_offset + length);
                else
                    mh.caption = "";

                cur_offset += length;
                datasize -= length;

                MacrosList.Add(mh);

            }
            // Sorts the headers by id regardless of the order they arrived in.
            MacrosList.Sort(delegate(SMacrosHeader x, SMacrosHeader y) { return x.macros_id.CompareTo(y.macros_id); });
        }

        /// <summary>
        /// Allocates a new buffer only when datasize exceeds the current capacity, and smaller
        /// sizes reuse it. Any earlier contents are lost when the buffer grows.
        /// </summary>
        private void setCompiledMacrosSize(int datasize)
        {
            if (datasize > bufsize)
            {
                bufsize = datasize;
                CompiledMacros = null;
                CompiledMacros = new byte[bufsize];
            }
            CompiledMacrosSize = datasize;
        }

        unsafe public void Load(byte[] data, int datasize)
        {
            // Resizing first guarantees CompiledMacros has at least datasize bytes before it is
            // pinned for the copy.
            setCompiledMacrosSize(datasize);

            fixed(byte* src = CompiledMacros, dst = data)
            {
                Codecs.TJpeg.j_copy((void*)src, (void*)dst, datasize);
            }
            
        }

        /// <summary>
        /// The first 4 bytes are macros_id, followed by packets, each a header plus a body of
        /// ph.size bytes. A log packet sets caption, and a command packet supplies a code byte
        /// followed by argument text.
        /// </summary>
        unsafe public void Disasm()
        {
            bool ошибка_в_макросе = false;
            SMacrosCommand zmc;
            int offs = 0;
            int total_macros_size = CompiledMacrosSize;
            SPacketHeader ph = new SPacketHeader();

            CommandList.Clear();


            fixed(byte* data = CompiledMacros)
            {
 
                macros_id = *(int*)data;
                offs += 4;

                while(offs < total_macros_size && !ошибка_в_макросе)
                {
                    if (TPacket.ParsePacketHeader(CompiledMacros, offs, ref ph))
                    {
                        offs += packetConsts.PHEADERSIZE;
                        // Bodies must be between 1 and 254 bytes. Any other size stops parsing,
                        // because the next header's position could no longer be trusted.
                        if(ph.size > 0 && ph.size < 255)
                        {
                            if (ph.PacketType == EPacketType.ptLog)
                                caption = DominationEncoding.GetString1251(CompiledMacros, offs, offs + ph.size);
                            else if (ph.PacketType == EPacketType.ptCommand)
                            {
                                zmc = new SMacrosCommand();
                                zmc.command = CompiledMacros[offs];
                                zmc.args = DominationEncoding.GetString(CompiledMacros, offs + 1, offs + ph.size);
                                
                                // Commands with code 0 are dropped, so the filler command that Asm
                                // adds to an empty macro disappears and the list stays empty.
                                if(zmc.command!=0)
                                    CommandList.Add(zmc);

                                
                            }

                            offs += ph.size;
                        }
                        else
                            ошибка_в_макросе = true;
                    }
                    else
                        ошибка_в_макросе = true;
                }

                // A malformed macro leaves CommandList empty, but any macros_id and caption
                // already read are kept.
                if(ошибка_в_макросе)
                    CommandList.Clear();

            }

        }

        /// <summary>
        /// Builds the packet list first, adding up its byte total so the buffer can be sized once.
        /// The layout it writes is the one Disasm reads.
        /// </summary>
        unsafe public void Asm(bool удаляем)
        {
            TPacket pk;
            // The size starts at 4 to reserve room for macros_id at the front.
            int size = 4;
            ArrayList packets_list = new ArrayList();


            // если заголовок макроса задан, сформировать соответствующий пакет и добавить в список
            if(!String.IsNullOrEmpty(caption))
            {
                string s = DominationEncoding.ReencodeFrom1251(caption); 
                pk = TTCPClient.MakeStringPacket(EPacketType.ptLog, s, 0x00, 0);
                packets_list.Add(pk);
                size += pk.dataSize;
            }

            foreach(SMacrosCommand cmd in CommandList)
            {
                pk = TTCPClient.MakeStringPacket(EPacketType.ptCommand, cmd.args, cmd.command, 0);
                packets_list.Add(pk);
                size += pk.dataSize;
            }

            // если макрос пуст, загнать сюда нулевую команду
            if (size <= 46 && !удаляем)
            {
                // When удаляем is true this filler is skipped. Disasm drops it on reading because
                // its code is 0.
                pk = TTCPClient.MakeStringPacket(EPacketType.ptCommand, String.Empty, 0x00, 0);
                packets_list.Add(pk);
                size += pk.dataSize;
            }
            

            // упаковать список пакетов в buf
            setCompiledMacrosSize(size);

            // Resets the size so it can serve as the write offset; packets are placed one after
            // another starting just past the id.
            size = 4; //размер заголовка

            fixed(byte* buf = CompiledMacros)
            {
                *(int*)buf = macros_id;

                foreach (TPacket lpk in packets_list)
                {
                    fixed (byte* sp = lpk.buffer)
                        Codecs.TJpeg.j_copy(buf + size, sp, lpk.dataSize);
                    size += lpk.dataSize;
                }
            }
            
        }
        
        /// <summary>
        /// Writes six ints (24 bytes) per event with no bounds checks, so data must point to at
        /// least 24 × EventList.Count writable bytes.
        /// </summary>
        unsafe public static void EncodeEventList(byte* data, List<SEvent> EventList)
        {
            int eventSize = 6 * 4;

            foreach (SEvent ev in EventList)
            {
                *((int*)(data)) = (int)ev.et;
                *((int*)(data + 4)) = (int)ev.addr;
                *((int*)(data + 8)) = ev.event_arg;
                *((int*)(data + 12)) = ev.macros_id;
                *((int*)(data + 16)) = (int)ev.eb;
                *((int*)(data + 20)) = ev.access;

                data += eventSize;
            }
        }

        /// <summary>
        /// конвертер из массива байтов в список событий
        /// </summary>
        unsafe public static void DecodeEventList(List<SEvent> EventList, byte[] data, int datasize)
        {
            // The record stride is sizeof(SEvent), while the fields are read from the first 24
            // bytes of each record.
            int el_size = sizeof(SEvent);
            int offs = 0;
            int il_size;
            SEvent ev;

            

            EventList.Clear();
            if (datasize <= 0)
                return;

            if (datasize > data.Length)
                datasize = data.Length;

            // A trailing partial record is ignored. For example, with a 24-byte SEvent, 50 bytes
            // give 2 events and 2 leftover bytes.
            il_size = datasize / el_size;           

            fixed(byte* dst = data)
            {
                 for (int gi = 0; gi < il_size; gi++)
                 {
                     ev = new SEvent();
                     ev.et = (EEventType)(*(int*)(dst + offs));
                     ev.addr = *(int*)(dst + offs+4);
                     ev.event_arg = *(int*)(dst + offs+8);
                     ev.macros_id = *(int*)(dst + offs + 12);
                     ev.eb = (EEventBehaviour)(*(int*)(dst+offs+16));
                     ev.access = *(int*)(dst + offs + 20);
                     offs += el_size;
                     


                     EventList.Add(ev);
                 }
            }
            


        }

        /// <summary>
        /// Adds one element under parentNode that holds the id, the caption and a child element for
        /// each command. Each command element carries its code as a decimal byte attribute and its
        /// args as a second attribute.
        /// </summary>
        public void serialize(System.Xml.XmlNode parentNode, System.Xml.XmlDocument document)
        {   
            XmlNode macrosNode = document.CreateElement("макрос");
            parentNode.AppendChild(macrosNode);
            XmlSerializeHelper helper = new XmlSerializeHelper(macrosNode, document);

            helper.serialize("id", macros_id.ToString());
    	    helper.serialize("имя", caption);

            foreach(SMacrosCommand mc in CommandList)
			{ 
				XmlNode commandNode = document.CreateElement("команда");
				macrosNode.AppendChild(commandNode);

				XmlAttribute attr = document.CreateAttribute("кодКоманды");
				attr.Value = ((byte)mc.command).ToString();
				commandNode.Attributes.Append(attr);

				attr = document.CreateAttribute("аргументы");
				attr.Value = mc.args;
				commandNode.Attributes.Append(attr);
            }
        }

        /// <summary>
        /// Reverses serialize. Every child node must be a command element with a code attribute, or
        /// an exception is thrown. A missing args attribute becomes an empty string.
        /// </summary>
        public static TMacros deserizlize(System.Xml.XmlNode macrosNode)
		{
            TMacros macros = new TMacros();
            XmlDeserializeHelper helper = new XmlDeserializeHelper(macrosNode);
            macros.macros_id = helper.deserializeInt("id");
            macros.caption = helper.deserializeString("имя");

			foreach(XmlNode cmdNode in macrosNode)
			{
			    if(cmdNode.Name != "команда")
					throw new Exception("Неверный элемент в списке команд.");

				byte cmd_code = 0; 

				XmlAttribute attr = cmdNode.Attributes["кодКоманды"];
				if( attr==null)  
                    throw new Exception("Отсутствует код команды.");

			    try
			    {
					// byte.Parse rejects text outside 0 to 255 as well as text that is not
					// numeric, and the catch wraps either failure with the original exception as
					// its inner exception.
					cmd_code = byte.Parse( attr.Value);
			    }
			    catch( Exception ex)
			    {
					throw new Exception("Неверный код команды.", ex);
			    }

			    attr = cmdNode.Attributes["аргументы"];

				SMacrosCommand sm = new SMacrosCommand(cmd_code, attr!=null ? attr.Value:string.Empty);
			    macros.CommandList.Add( sm);
			}

            return macros;
		}  
    }
}
