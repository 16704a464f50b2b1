namespace License.TELVOTRORegistrationService {
    using System;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="TELVOTRORegistrationService.IBGSRegistrationService")]
    public interface IBGSRegistrationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBGSRegistrationService/register", ReplyAction="http://tempuri.org/IBGSRegistrationService/registerResponse")]
        string register(string licenseKey, string softwareID, string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBGSRegistrationService/register", ReplyAction="http://tempuri.org/IBGSRegistrationService/registerResponse")]
        System.Threading.Tasks.Task<string> registerAsync(string licenseKey, string softwareID, string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBGSRegistrationService/registerNew", ReplyAction="http://tempuri.org/IBGSRegistrationService/registerNewResponse")]
        string registerNew(string licenseKey, string productID, string id, string productVersion, bool isTrial);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBGSRegistrationService/registerNew", ReplyAction="http://tempuri.org/IBGSRegistrationService/registerNewResponse")]
        System.Threading.Tasks.Task<string> registerNewAsync(string licenseKey, string productID, string id, string productVersion, bool isTrial);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBGSRegistrationService/updateAvailable", ReplyAction="http://tempuri.org/IBGSRegistrationService/updateAvailableResponse")]
        string updateAvailable(string licenseKey, string softwareID, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBGSRegistrationService/updateAvailable", ReplyAction="http://tempuri.org/IBGSRegistrationService/updateAvailableResponse")]
        System.Threading.Tasks.Task<string> updateAvailableAsync(string licenseKey, string softwareID, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBGSRegistrationService/updateNoPinging", ReplyAction="http://tempuri.org/IBGSRegistrationService/updateNoPingingResponse")]
        string updateNoPinging(string licenseKey, string softwareID, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBGSRegistrationService/updateNoPinging", ReplyAction="http://tempuri.org/IBGSRegistrationService/updateNoPingingResponse")]
        System.Threading.Tasks.Task<string> updateNoPingingAsync(string licenseKey, string softwareID, string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBGSRegistrationService/setExpirationDate", ReplyAction="http://tempuri.org/IBGSRegistrationService/setExpirationDateResponse")]
        void setExpirationDate(string licenseKey, string softwareID, string expirationDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBGSRegistrationService/setExpirationDate", ReplyAction="http://tempuri.org/IBGSRegistrationService/setExpirationDateResponse")]
        System.Threading.Tasks.Task setExpirationDateAsync(string licenseKey, string softwareID, string expirationDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBGSRegistrationService/getUpdateMessage", ReplyAction="http://tempuri.org/IBGSRegistrationService/getUpdateMessageResponse")]
        string getUpdateMessage(string softwareID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IBGSRegistrationService/getUpdateMessage", ReplyAction="http://tempuri.org/IBGSRegistrationService/getUpdateMessageResponse")]
        System.Threading.Tasks.Task<string> getUpdateMessageAsync(string softwareID);
    }
}
