#pragma warning disable 1591

namespace KBeGencpBD.ServiceReference {
    # region Proxy
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKBeGencpWCF", SessionMode=global::System.ServiceModel.SessionMode.Required)]
    public interface IKBeGencpWCF {
        
        /// <summary>
        /// Action and ReplyAction must equal the strings the service uses for this operation; if
        /// they differ, the message no longer matches the service's operation. The out ErrorCount
        /// and ref OwnerData values are read from the reply, so OwnerData is replaced by whatever
        /// the service returns.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKBeGencpWCF/AS_ApplyUpdatesResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is ref, so the array is serialized into the request and replaced by the array
        /// from the reply; RecsOut is filled from the reply only.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/AS_GetRecords", ReplyAction="http://kactus/IKBeGencpWCF/AS_GetRecordsResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// ServiceKnownTypeAttribute and ServiceKnownType name the same attribute class; both
        /// register object[] so Data elements and the object result can be arrays.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/AS_DataRequest", ReplyAction="http://kactus/IKBeGencpWCF/AS_DataRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKBeGencpWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        /// <summary>
        /// OwnerData travels both ways; the caller's value is overwritten with the one from the
        /// reply.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/AS_GetParams", ReplyAction="http://kactus/IKBeGencpWCF/AS_GetParamsResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/AS_RowRequest", ReplyAction="http://kactus/IKBeGencpWCF/AS_RowRequestResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        /// <summary>
        /// Returns nothing, but Params and OwnerData are both rewritten from the reply, so any
        /// results come back through them.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/AS_Execute", ReplyAction="http://kactus/IKBeGencpWCF/AS_ExecuteResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// Untyped object arrays go in and out; the int result and pStError carry the outcome, and
        /// the wrapper class treats a result of 1 as a failed login when it logs in again.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/ProgramLogin", ReplyAction="http://kactus/IKBeGencpWCF/ProgramLoginResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/Generic", ReplyAction="http://kactus/IKBeGencpWCF/GenericResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKBeGencpWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/ActualizarSalidas", ReplyAction="http://kactus/IKBeGencpWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// Has no return value; the result array comes back only through pDataOUT.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKBeGencpWCF/BuscarPathProgramaArregloResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/GenerarRMT", ReplyAction="http://kactus/IKBeGencpWCF/GenerarRMTResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/AsignaEmpresa", ReplyAction="http://kactus/IKBeGencpWCF/AsignaEmpresaResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Same shape as ProgramLogin, Progreso and Procesar: an object array in, an int result, an
        /// output array and an error string.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/EjecutarSQL", ReplyAction="http://kactus/IKBeGencpWCF/EjecutarSQLResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/Progreso", ReplyAction="http://kactus/IKBeGencpWCF/ProgresoResponse")]
        [global::System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError);
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBeGencpWCF/Procesar", ReplyAction="http://kactus/IKBeGencpWCF/ProcesarResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
    
    #endregion
}

#pragma warning restore 1591
