// Stand-in for the application server: a plain WCF host of IKAcMaproWCF for Mono, with one service
// instance per session. It keeps the providers' data in memory and answers from each call's input.
// Start: mono AppServer.exe <port> <user> <password>; it runs until its standard input closes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KAcMaproBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class Servidor : IKAcMaproWCF
    {
        static string usuario, clave;
        static int sesiones;
        static Dictionary<string, object> datos = new Dictionary<string, object>();

        int sesion;
        string empresa = "", salidas = "";

        static void Main(string[] args)
        {
            usuario = args[1];
            clave = args[2];
            var direccion = "net.tcp://127.0.0.1:" + args[0] + "/KAcMaproWCF";
            var host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IKAcMaproWCF), new NetTcpBinding(SecurityMode.None), direccion);
            host.Description.Behaviors.Add(new Fallas());
            host.Open();
            Console.WriteLine("Escuchando en " + direccion);
            Console.In.ReadToEnd();
            host.Close();
        }

        static string Texto(object valor)
        {
            var arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(", ", arreglo.Select(Texto)) + "]";
        }

        // Prints the call and refuses it in a session that has not logged in.
        void Recibir(string operacion, params object[] entrada)
        {
            Console.WriteLine(operacion + " " + Texto(entrada));
            if (sesion == 0 && operacion != "ProgramLogin")
                throw new Exception("Sesión sin ingreso: llame a ProgramLogin primero");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("ProgramLogin", pDataIN);
            pDataOUT = new object[0];
            pStError = "Usuario o contraseña incorrectos";
            if (!(pDataIN.Length > 1 && usuario.Equals(pDataIN[0]) && clave.Equals(pDataIN[1])))
                return 1;
            sesion = Interlocked.Increment(ref sesiones);
            pDataOUT = new object[] { usuario, sesion };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibir("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (datos) datos[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Recibir("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object datosProveedor;
            lock (datos)
                if (!datos.TryGetValue(ProviderName, out datosProveedor))
                    throw new Exception("Proveedor desconocido: " + ProviderName);
            // Answers with what it got: RecsOut counts the Params, OwnerData brings the CommandText back.
            RecsOut = Params.Length;
            OwnerData = CommandText;
            return datosProveedor;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Recibir("AS_DataRequest", ProviderName, Data);
            return ProviderName + " " + Data.Length + " " + Texto(Data);
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            lock (datos) return string.Join(",", datos.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Recibir("AS_GetParams", ProviderName, OwnerData);
            return ProviderName + " " + empresa + " " + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Recibir("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return ProviderName + " " + Row + " " + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibir("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = ProviderName + " " + CommandText + " " + Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", pDataIN);
            pDataOUT = new object[] { empresa, salidas, pDataIN };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
            salidas = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)string.Join("/", empresa, pStTipUsua, pStCodUsua, p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", pDataIN);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", pDataIN);
            var sentencia = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { empresa, sentencia };
            pStError = sentencia.Trim() == "" ? "Sentencia SQL vacía" : "";
            return pStError == "" ? 0 : 1;
        }
    }

    // Mono's fault replies lack RelatesTo, so a .NET client never matches them: each exception is
    // sent as a fault that carries its text and the request's MessageId.
    class Fallas : IErrorHandler, IServiceBehavior
    {
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(FaultCode.CreateSenderFaultCode(null), error.Message), "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }
}
