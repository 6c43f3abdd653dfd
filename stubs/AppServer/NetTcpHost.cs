// Stand-in for the application server's WCF host: a small net.tcp host that speaks the .NET Message
// Framing protocol with the binary session encoding and dispatches each request to KBiCargoService.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using KBiCargoBD.ServiceReference;

namespace AppServer
{
    public class NetTcpHost
    {
        private const string Ns = "http://kactus";
        private static readonly BufferManager buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        /// <summary>
        /// 0 takes a free port; Start sets the one taken, and a later Start listens on it again.
        /// </summary>
        public int Port;

        public NetTcpHost(int port)
        {
            Port = port;
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            TcpListener current = listener;
            new Thread(() => Accept(current)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops listening and drops every open connection.
        /// </summary>
        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients) client.Close();
                clients.Clear();
            }
        }

        private void Accept(TcpListener current)
        {
            while (true)
            {
                TcpClient client;
                try { client = current.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                lock (clients) clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            Stream stream = client.GetStream();
            MessageEncoder encoder = null;
            KBiCargoService service = null;
            try
            {
                int record;
                while ((record = stream.ReadByte()) >= 0)
                {
                    switch (record)
                    {
                        // Version, mode and via records are read and thrown away without any
                        // check, unlike a WCF host, which checks them and answers a mismatch with
                        // a fault record. An unknown record here just closes the connection.
                        case 0x00: Read(stream, 2); break;                   // version
                        case 0x01: case 0x03: Read(stream, 1); break;        // mode, known encoding
                        case 0x02: case 0x04: Read(stream, ReadSize(stream)); break; // via, extensible encoding
                        case 0x0C:                                           // preamble end: a new session
                            encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
                            service = new KBiCargoService();
                            stream.WriteByte(0x0B);
                            break;
                        case 0x06:                                           // sized envelope
                            Message request = encoder.ReadMessage(new ArraySegment<byte>(Read(stream, ReadSize(stream))), buffers);
                            ArraySegment<byte> reply = encoder.WriteMessage(Dispatch(service, request), int.MaxValue, buffers);
                            MemoryStream frame = new MemoryStream();
                            frame.WriteByte(0x06);
                            WriteSize(frame, reply.Count);
                            frame.Write(reply.Array, reply.Offset, reply.Count);
                            stream.Write(frame.GetBuffer(), 0, (int)frame.Length);
                            buffers.ReturnBuffer(reply.Array);
                            break;
                        case 0x07:                                           // end of session
                            stream.WriteByte(0x07);
                            break;
                        default:
                            return;
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                lock (clients) clients.Remove(client);
                client.Close();
            }
        }

        private static Message Dispatch(KBiCargoService service, Message request)
        {
            MethodInfo method = typeof(IKBiCargoWCF).GetMethods().First(m => m.GetCustomAttribute<OperationContractAttribute>().Action == request.Headers.Action);
            Type[] known = method.GetCustomAttributes<ServiceKnownTypeAttribute>().Select(a => a.Type).ToArray();
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            XmlDictionaryReader body = request.GetReaderAtBodyContents();
            body.ReadStartElement(method.Name, Ns);
            for (int i = 0; i < parameters.Length; i++)
            {
                if (!parameters[i].IsOut) args[i] = Serializer(parameters[i].ParameterType, parameters[i].Name, known).ReadObject(body);
            }
            Console.WriteLine(method.Name + "(" + String.Join(", ", args.Where((a, i) => !parameters[i].IsOut).Select(Text)) + ")");
            Message reply;
            try
            {
                if (!service.LoggedIn && method.Name != "ProgramLogin")
                {
                    throw new FaultException("La sesion no ha iniciado: llame primero a ProgramLogin");
                }
                object result;
                try { result = method.Invoke(service, args); }
                catch (TargetInvocationException ex) { throw ex.InnerException; }
                List<KeyValuePair<ParameterInfo, object>> items = new List<KeyValuePair<ParameterInfo, object>>();
                if (method.ReturnType != typeof(void)) items.Add(new KeyValuePair<ParameterInfo, object>(method.ReturnParameter, result));
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].ParameterType.IsByRef) items.Add(new KeyValuePair<ParameterInfo, object>(parameters[i], args[i]));
                }
                reply = Message.CreateMessage(request.Version, method.GetCustomAttribute<OperationContractAttribute>().ReplyAction,
                    new Body(method.Name, items, known));
            }
            catch (Exception ex)
            {
                // Any exception's own message goes back in the fault. A WCF service with default
                // settings sends only a generic internal-error text for exceptions that are not
                // FaultException.
                FaultException fault = ex as FaultException ?? new FaultException(ex.Message);
                reply = Message.CreateMessage(request.Version, fault.Code, fault.Message, request.Headers.Action);
            }
            reply.Headers.RelatesTo = request.Headers.MessageId;
            // Each reply carries the request's MessageId in RelatesTo, and the reply action comes
            // from the operation contract. A request action that matches no operation has no fault
            // reply here.
            return reply;
        }

        private static DataContractSerializer Serializer(Type type, string name, Type[] known)
        {
            return new DataContractSerializer(type.IsByRef ? type.GetElementType() : type, name, Ns, known);
        }

        private static string Text(object value)
        {
            if (value is object[] items) return "[" + String.Join(", ", items.Select(Text)) + "]";
            return value == null ? "null" : value.ToString();
        }

        private static byte[] Read(Stream stream, int count)
        {
            byte[] data = new byte[count];
            stream.ReadExactly(data, 0, count);
            return data;
        }

        private static int ReadSize(Stream stream)
        {
            int size = 0;
            for (int shift = 0; ; shift += 7)
            {
                int b = stream.ReadByte();
                if (b < 0) throw new EndOfStreamException();
                size |= (b & 0x7F) << shift;
                if (b < 0x80) return size;
            }
        }

        private static void WriteSize(Stream stream, int size)
        {
            for (; size >= 0x80; size >>= 7) stream.WriteByte((byte)(size | 0x80));
            stream.WriteByte((byte)size);
        }

        /// <summary>
        /// The reply body: the result, then the ref and out parameters, each under its own name.
        /// </summary>
        private class Body : BodyWriter
        {
            private readonly string operation;
            private readonly List<KeyValuePair<ParameterInfo, object>> items;
            private readonly Type[] known;

            public Body(string operation, List<KeyValuePair<ParameterInfo, object>> items, Type[] known) : base(true)
            {
                this.operation = operation;
                this.items = items;
                this.known = known;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(operation + "Response", Ns);
                foreach (KeyValuePair<ParameterInfo, object> item in items)
                {
                    string name = item.Key.Position < 0 ? operation + "Result" : item.Key.Name;
                    Serializer(item.Key.ParameterType, name, known).WriteObject(writer, item.Value);
                }
                writer.WriteEndElement();
            }
        }
    }
}
