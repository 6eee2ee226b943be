/*
 * Reads Bolid element states as Modbus holding registers, over a TCP socket or a serial port
 * chosen by the constructor. Both read methods build the same eight-byte function-3 frame with a
 * CRC-16 from CalculateCRC. They send it over the open link and return one byte of the reply.
 * Connect has to run first, because the read methods use the socket or port field directly and
 * only reconnect or reopen an existing one. Errors are not thrown to callers: reads return 5000
 * with a message, and Connect returns false.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;

namespace BolidLib
{
    public class BolidModbusWrapper : IDisposable
    {
        // Обертка считывания состояний элементов Болид из Modbus регистров

        // Флаг режима сетевой модели
        enum Mode { TCP, COM };
        /// <summary>
        /// Connection settings; each constructor fills only the set that matches its mode.
        /// </summary>
        string f_ip;
        int f_port;
        string f_com_num;

        /// <summary>
        /// Created by Connect and reused across reads until Close.
        /// </summary>
        Socket f_socket;
        System.IO.Ports.SerialPort f_serial_port;

        Mode f_mode;

        /// <summary>
        /// Only stores the settings; no connection is attempted until Connect.
        /// </summary>
        public BolidModbusWrapper(string ip, int port)
        {
            this.f_ip = ip;
            this.f_port = port;
            f_mode = Mode.TCP;
        }

        public BolidModbusWrapper(string com_port)
        {
            f_com_num = com_port;
            f_mode = Mode.COM;
        }

        public bool Connect(out string error)
        {
            try
            {
                error = "";
                if (f_mode == Mode.TCP)
                {
                    // A socket that exists but is no longer connected is closed and replaced by a
                    // new one in the next step.
                    if (f_socket != null && !f_socket.Connected)
                    {
                        f_socket.Close();
                        f_socket = null;
                    }

                    if (f_socket == null)
                    {
                        f_socket = new Socket(IPAddress.Parse(f_ip).AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    }

                    if (f_socket.Connected)
                        return true;

                    // Для асинхронного метода Connect()
                    IAsyncResult connect_result = f_socket.BeginConnect(new IPEndPoint(IPAddress.Parse(f_ip), f_port), null, null);
                    if (!connect_result.AsyncWaitHandle.WaitOne(3000, true))
                    {
                        throw new Exception(String.Format("Не удалось подключиться к хосту {0}:{1}", f_ip, f_port));
                    }
                    f_socket.EndConnect(connect_result);
                    // Send and receive time out after 500 ms, so a silent device makes the read
                    // methods fail instead of waiting indefinitely.
                    f_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 500);
                    f_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 500);
                    f_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Debug, 1);
   
                }
                else if(f_mode == Mode.COM)
                {
                    if(f_serial_port == null)
                    {
                        // 9600 baud, 8 data bits, no parity, one stop bit; reads and writes time
                        // out after 200 ms.
                        f_serial_port = new System.IO.Ports.SerialPort(f_com_num, 9600, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
                        f_serial_port.ReadTimeout = 200;
                        f_serial_port.WriteTimeout = 200;
                    }

                    if (f_serial_port.IsOpen)
                        return true;

                    f_serial_port.Open();
                }
                return true;
            }
            catch(Exception ex)
            {
                error = "Bolid => " + ex.Message;
                return false;
            }
        }

        // Метод считывает значение регистра
        public int ReadHoldingRegister(int el_modbus_id, out string error)
        {
            try
            {
                error = "";
                byte[] bytes = new byte[65535];

                // Номер считываемого регистра (40239..40336) - стандарт Болида, начало с 40000
                Int32 reg_addr = 40000 + el_modbus_id - 1;

                // Количество регистров в запросе
                UInt32 reg_count = 1;

                // Адрес в запросе Modbus всегда 1, т.к из всего конфига С2000-ПП прибор имеет адрес 1
                byte node_addr = 1;
                List<byte> buffer = new List<byte>();
                // Frame layout: unit address, function 3, register address high and low byte,
                // register count high and low byte, then the CRC low and high byte. For
                // el_modbus_id 240 the register is 40239 = 0x9D2F, so q[2]=0x9D and q[3]=0x2F.
                byte[] q = new byte[8];
                q[0] = node_addr;
                q[1] = 0x03;
                q[2] = (byte)(reg_addr >> 8);
                q[3] = (byte)reg_addr;
                q[4] = (byte)(reg_count >> 8);
                q[5] = (byte)reg_count;
                // CalculateCRC skips the last two bytes, so it can take the whole frame before the
                // CRC slots are filled.
                var crc = CalculateCRC(q);
                q[q.Length - 2] = crc[0];
                q[q.Length - 1] = crc[1];

                if (f_mode == Mode.TCP)
                {
                    // This reconnect uses a blocking Connect, without the 3000 ms limit of the
                    // Connect method.
                    if (!f_socket.Connected)
                        f_socket.Connect(new IPEndPoint(IPAddress.Parse(f_ip), f_port));

                    f_socket.Send(q, 0, q.Length, SocketFlags.None);
                    // The reply lands in the large buffer from one Receive call, and the checks
                    // below index its first bytes.
                    f_socket.Receive(bytes);
                }
                else // COM
                {
                    if(!f_serial_port.IsOpen)
                        f_serial_port.Open();
                    f_serial_port.Write(q, 0, q.Length);
                    System.Threading.Thread.Sleep(150); // Если опрашиваем слишком быстро, то получаем ответ в несколько пакетов
                    // Only bytes already buffered after the pause are read. An empty buffer is
                    // reported as no data.
                    bytes = new byte[f_serial_port.BytesToRead];
                    if (bytes.Length == 0)
                    {
                        throw new Exception(String.Format("Регистр {0}. Данные не получены(буфер = 0).", el_modbus_id));
                    }
                    f_serial_port.Read(bytes, 0, bytes.Length);
                    
                }


                // Код операции
                if (bytes[1] != q[1])
                    throw new Exception(String.Format("Регистр {0}. Код ошибки {1}.", el_modbus_id, bytes[2]));

                // Значение регистра
                int res = bytes[3];
                // The check above catches Modbus exception replies, whose function byte differs
                // from 0x03 and whose byte 2 holds the exception code. Byte 3 is the high byte of
                // the register, so a reply 01 03 02 0A 00 gives 10.
                return res;
            }
            catch (Exception ex)
            {
                error = "BolidModbus: " + ex.Message;
                // 5000 lies outside the 0..255 range of a single-byte result, so callers can tell
                // a failed read from a state.
                return 5000; // Неизвестное состояние: считывание не удалось
            }
        }

        // Метод считывает состояние питания из регистра 46300+(event-1)*4
        public int ReadEventPower(int modbus_address, int event_idx, out string error)
        {
            error = "";
            byte[] bytes = new byte[65535];
            // Each event takes four registers: event 1 starts at 46300 and event 3 at 46308.
            try
            {
                // Номер считываемого регистра события
                Int32 reg_addr = 46300 + (event_idx-1) * 4;

                // Количество регистров в запросе. Нам нужно считать 4 регистра
                UInt32 reg_count = 4;

                // Адрес в запросе Modbus
                byte node_addr = System.Convert.ToByte(modbus_address);
                
                List<byte> buffer = new List<byte>();
                // Unlike ReadHoldingRegister, the unit address comes from modbus_address.
                // Convert.ToByte throws for values outside 0..255, which ends in the 5000 result.
                byte[] q = new byte[8];
                q[0] = node_addr;
                q[1] = 0x03;
                q[2] = (byte)(reg_addr >> 8);
                q[3] = (byte)reg_addr;
                q[4] = (byte)(reg_count >> 8);
                q[5] = (byte)reg_count;
                var crc = CalculateCRC(q);
                q[q.Length - 2] = crc[0];
                q[q.Length - 1] = crc[1];

                if (f_mode == Mode.TCP)
                {
                    if (!f_socket.Connected)
                        f_socket.Connect(new IPEndPoint(IPAddress.Parse(f_ip), f_port));
                    f_socket.Send(q, 0, q.Length, SocketFlags.None);
                    f_socket.Receive(bytes);
                }
                else
                {
                    if (!f_serial_port.IsOpen)
                        f_serial_port.Open();
                    f_serial_port.Write(q, 0, q.Length);
                    System.Threading.Thread.Sleep(150); // Если опрашиваем слишком быстро, то получаем ответ в несколько пакетов
                    // As in ReadHoldingRegister, only bytes already buffered after the pause are
                    // read.
                    bytes = new byte[f_serial_port.BytesToRead];
                    if (bytes.Length == 0)
                    {
                        throw new Exception("Данные не получены(буфер = 0).");
                    }
                    f_serial_port.Read(bytes, 0, bytes.Length);
                }


                // Код операции
                if (bytes[1] != q[1])
                    throw new Exception(String.Format("Код ошибки {0}.", bytes[2]));

                // Старший байт первого регистра
                int res = bytes[3];
                // Four registers are requested, but only the high byte of the first one is
                // returned.
                return res;
            }
            catch (Exception ex)
            {
                error = "BolidModbus: " + ex.Message;
                return 5000; // Неизвестное состояние: считывание не удалось
            }
        }

        // Закрывает соединение
        public void Close()
        {
            // Each step swallows its own errors, so a failure on the socket does not stop the
            // serial port from closing.
            try
            {
                if (f_socket != null && f_socket.Connected)
                {
                    try { f_socket.Shutdown(SocketShutdown.Both); }
                    catch { }
                    f_socket.Close();
                }

                if (f_serial_port != null && f_serial_port.IsOpen)
                {
                    try { f_serial_port.Close(); }
                    catch { }
                }
            }
            catch { }
        }

        private byte[] CalculateCRC(byte[] data)
        {

            // Modbus CRC-16: start at 0xFFFF and XOR in each byte. Then shift right eight times,
            // XORing 0xA001 whenever the bit shifted out was 1.
            UInt16 CRCFull = 0xFFFF;
            byte[] CRCByte = new byte[2];

            for (int i = 0; i < data.Length - 2; i++)
            {
                CRCFull = (UInt16)(CRCFull ^ data[i]);

                for (int j = 0; j < 8; j++)
                {
                    UInt16 CRCLSB = (UInt16)(CRCFull & 0x0001);
                    CRCFull = (UInt16)((CRCFull >> 1) & 0x7FFF);

                    if (CRCLSB == 1)
                        CRCFull = (UInt16)(CRCFull ^ 0xA001);
                }
            }
            // The low byte is stored first, because Modbus RTU frames carry the CRC low byte
            // before the high byte.
            CRCByte[1] = (byte)((CRCFull >> 8) & 0xFF);
            CRCByte[0] = (byte)(CRCFull & 0xFF);
            return CRCByte;

        }

        /// <summary>
        /// Dispose only calls Close, so a using block releases whichever link is open.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
    }
}
