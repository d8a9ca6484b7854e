[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public partial class AlphardServiceClient : System.ServiceModel.ClientBase<IAlphardService>, IAlphardService {
    
    public AlphardServiceClient() {
    }
    
    public AlphardServiceClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public AlphardServiceClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public AlphardServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public AlphardServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public string GetServerVer() {
        return base.Channel.GetServerVer();
    }
    
    public Alphard.Server.AssemblyInfo[] GetAsmReferencesInformation(string asmUrlName) {
        return base.Channel.GetAsmReferencesInformation(asmUrlName);
    }
    
    public System.Guid GetAsmDownloadTicket(string asmUrlName) {
        return base.Channel.GetAsmDownloadTicket(asmUrlName);
    }
    
    public byte[] GetAsmContent(out int readCount, out bool isDone, System.Guid ticket) {
        return base.Channel.GetAsmContent(out readCount, out isDone, ticket);
    }
    
    public bool IsServerRootMode() {
        return base.Channel.IsServerRootMode();
    }
    
    public bool IsAssemblyRequiredForUpdate(string assemblyUrl, System.DateTime assemblyLastUpdateInPeer) {
        return base.Channel.IsAssemblyRequiredForUpdate(assemblyUrl, assemblyLastUpdateInPeer);
    }
}
