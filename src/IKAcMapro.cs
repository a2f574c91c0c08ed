/*
 * Declares the COM-visible contract that KAcMapro implements: choosing the host and port, logging
 * in, and passing generic requests, SQL, date lookups and other operations on to the remote
 * service.
 */
using System;
using System.Runtime.InteropServices;


namespace KAcMaproBD
{
    [ComVisible(true)]
    [Guid("1F0938B9-82CF-4F01-B991-DF7DC65C758B")]    
    public interface IKAcMapro
    {
        /// <summary>
        /// The implementation creates its service channel here, so this has to run before any other
        /// member.
        /// </summary>
        void Set_Appserver(string host, string port);
        
        int ProgramLogin( Object p_data_in, out Object p_data_out, out String p_txtError);
        
        int Generic(Object pDataIN, out Object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(Object pDataIN);

        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);


    }
}
