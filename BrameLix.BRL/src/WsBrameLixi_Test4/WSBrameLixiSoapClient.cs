namespace BrameLix.BRL.WsBrameLixi_Test4 {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class WSBrameLixiSoapClient : System.ServiceModel.ClientBase<BrameLix.BRL.WsBrameLixi_Test4.WSBrameLixiSoap>, BrameLix.BRL.WsBrameLixi_Test4.WSBrameLixiSoap {
        
        public WSBrameLixiSoapClient() {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        BrameLix.BRL.WsBrameLixi_Test4.TimbrarCFDiPruebaResponse BrameLix.BRL.WsBrameLixi_Test4.WSBrameLixiSoap.TimbrarCFDiPrueba(BrameLix.BRL.WsBrameLixi_Test4.TimbrarCFDiPruebaRequest request) {
            return base.Channel.TimbrarCFDiPrueba(request);
        }
        
        public BrameLix.BRL.WsBrameLixi_Test4.ArrayOfString TimbrarCFDiPrueba(string rfcEmisor, string stringXML) {
            BrameLix.BRL.WsBrameLixi_Test4.TimbrarCFDiPruebaRequest inValue = new BrameLix.BRL.WsBrameLixi_Test4.TimbrarCFDiPruebaRequest();
            inValue.Body = new BrameLix.BRL.WsBrameLixi_Test4.TimbrarCFDiPruebaRequestBody();
            inValue.Body.rfcEmisor = rfcEmisor;
            inValue.Body.stringXML = stringXML;
            BrameLix.BRL.WsBrameLixi_Test4.TimbrarCFDiPruebaResponse retVal = ((BrameLix.BRL.WsBrameLixi_Test4.WSBrameLixiSoap)(this)).TimbrarCFDiPrueba(inValue);
            return retVal.Body.TimbrarCFDiPruebaResult;
        }
    }
}
