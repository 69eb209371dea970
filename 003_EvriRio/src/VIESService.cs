using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

// The client of the EU VIES checkVat web service, in the form wsdl.exe gives for its WSDL;
// VIES.cs holds the delegates and the matchCode type of the same output. The address of the
// service is read from LocalStorage ("ViesUrl"), so it can be changed without a new build.

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="checkVatBinding", Namespace="urn:ec.europa.eu:taxud:vies:services:checkVat")]
public partial class checkVatService : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    private System.Threading.SendOrPostCallback checkVatOperationCompleted;
    
    /// <remarks/>
    public checkVatService() {
        this.Url = EvriRio.LocalStorage.LoadKey("ViesUrl", "https://ec.europa.eu/taxation_customs/vies/services/checkVatService");
    }
    
    /// <remarks/>
    public event checkVatCompletedEventHandler checkVatCompleted;
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace="urn:ec.europa.eu:taxud:vies:services:checkVat:types", ResponseNamespace="urn:ec.europa.eu:taxud:vies:services:checkVat:types", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("requestDate", DataType="date")]
    public System.DateTime checkVat(ref string countryCode, ref string vatNumber, out bool valid, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] out string name, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] out string address) {
        object[] results = this.Invoke("checkVat", new object[] {
                    countryCode,
                    vatNumber});
        countryCode = ((string)(results[1]));
        vatNumber = ((string)(results[2]));
        valid = ((bool)(results[3]));
        name = ((string)(results[4]));
        address = ((string)(results[5]));
        return ((System.DateTime)(results[0]));
    }
    
    /// <remarks/>
    public void checkVatAsync(string countryCode, string vatNumber) {
        this.checkVatAsync(countryCode, vatNumber, null);
    }
    
    /// <remarks/>
    public void checkVatAsync(string countryCode, string vatNumber, object userState) {
        if ((this.checkVatOperationCompleted == null)) {
            this.checkVatOperationCompleted = new System.Threading.SendOrPostCallback(this.OncheckVatOperationCompleted);
        }
        this.InvokeAsync("checkVat", new object[] {
                    countryCode,
                    vatNumber}, this.checkVatOperationCompleted, userState);
    }
    
    private void OncheckVatOperationCompleted(object arg) {
        if ((this.checkVatCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.checkVatCompleted(this, new checkVatCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    public new void CancelAsync(object userState) {
        base.CancelAsync(userState);
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class checkVatCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    
    private object[] results;
    
    internal checkVatCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState) {
        this.results = results;
    }
    
    /// <remarks/>
    public System.DateTime Result {
        get {
            this.RaiseExceptionIfNecessary();
            return ((System.DateTime)(this.results[0]));
        }
    }
    
    /// <remarks/>
    public string countryCode {
        get {
            this.RaiseExceptionIfNecessary();
            return ((string)(this.results[1]));
        }
    }
    
    /// <remarks/>
    public string vatNumber {
        get {
            this.RaiseExceptionIfNecessary();
            return ((string)(this.results[2]));
        }
    }
    
    /// <remarks/>
    public bool valid {
        get {
            this.RaiseExceptionIfNecessary();
            return ((bool)(this.results[3]));
        }
    }
    
    /// <remarks/>
    public string name {
        get {
            this.RaiseExceptionIfNecessary();
            return ((string)(this.results[4]));
        }
    }
    
    /// <remarks/>
    public string address {
        get {
            this.RaiseExceptionIfNecessary();
            return ((string)(this.results[5]));
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public partial class checkVatApproxCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    
    private object[] results;
    
    internal checkVatApproxCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState) {
        this.results = results;
    }
    
    /// <remarks/>
    public System.DateTime Result {
        get {
            this.RaiseExceptionIfNecessary();
            return ((System.DateTime)(this.results[0]));
        }
    }
}
