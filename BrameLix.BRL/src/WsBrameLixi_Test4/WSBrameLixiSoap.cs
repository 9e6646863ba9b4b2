namespace BrameLix.BRL.WsBrameLixi_Test4
{
    using System;
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WsBrameLixi_Test4.WSBrameLixiSoap")]
    public interface WSBrameLixiSoap
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/TimbrarCFDiPrueba", ReplyAction="*")]
        TimbrarCFDiPruebaResponse TimbrarCFDiPrueba(TimbrarCFDiPruebaRequest request);
    }
}
