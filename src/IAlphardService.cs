[System.ServiceModel.ServiceContractAttribute(Namespace="http://Privonor.Alphard.Server", ConfigurationName="IAlphardService")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public interface IAlphardService {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://Privonor.Alphard.Server/IAlphardService/GetServerVer", ReplyAction="http://Privonor.Alphard.Server/IAlphardService/GetServerVerResponse")]
    string GetServerVer();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://Privonor.Alphard.Server/IAlphardService/GetAsmReferencesInformation", ReplyAction="http://Privonor.Alphard.Server/IAlphardService/GetAsmReferencesInformationResponse" +
        "")]
    Alphard.Server.AssemblyInfo[] GetAsmReferencesInformation(string asmUrlName);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://Privonor.Alphard.Server/IAlphardService/GetAsmDownloadTicket", ReplyAction="http://Privonor.Alphard.Server/IAlphardService/GetAsmDownloadTicketResponse")]
    System.Guid GetAsmDownloadTicket(string asmUrlName);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://Privonor.Alphard.Server/IAlphardService/GetAsmContent", ReplyAction="http://Privonor.Alphard.Server/IAlphardService/GetAsmContentResponse")]
    byte[] GetAsmContent(out int readCount, out bool isDone, System.Guid ticket);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://Privonor.Alphard.Server/IAlphardService/IsServerRootMode", ReplyAction="http://Privonor.Alphard.Server/IAlphardService/IsServerRootModeResponse")]
    bool IsServerRootMode();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://Privonor.Alphard.Server/IAlphardService/IsAssemblyRequiredForUpdate", ReplyAction="http://Privonor.Alphard.Server/IAlphardService/IsAssemblyRequiredForUpdateResponse")]
    bool IsAssemblyRequiredForUpdate(string assemblyUrl, System.DateTime assemblyLastUpdateInPeer);
}
