/*
 * Declares the COM-visible contract that KSoTipin implements. Every member except Set_Appserver
 * has a same-named operation in the WCF contract. Arrays are typed object so COM clients can pass
 * variants, and the implementation casts them to object[].
 */
using System;
using System.Runtime.InteropServices;

namespace KSoTipinBD
{
    [ComVisible(true)]
    [Guid("83D02088-F962-4B0B-BE9D-B49FAC653D47")]
    public interface IKSoTipin
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);


    }
}
