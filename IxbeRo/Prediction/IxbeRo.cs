namespace IxbeRo.Prediction {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/Gandalf")]
    public enum matrixTypeDataFormat {
        
        /// <remarks/>
        @double,
        
        /// <remarks/>
        @float,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public enum spectralRangeUnitType {
        
        /// <remarks/>
        InverseCentimeter,
        
        /// <remarks/>
        Nanometer,
        
        /// <remarks/>
        PerCM,
        
        /// <remarks/>
        Unknown,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public enum NormalizationType {
        
        /// <remarks/>
        Maximum,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("=Mean")]
        Mean,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public enum BaselineType {
        
        /// <remarks/>
        Maximum,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("=Mean")]
        Mean,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public enum modelGroupType {
        
        /// <remarks/>
        Identification,
        
        /// <remarks/>
        Verification,
        
        /// <remarks/>
        Quantification,
        
        /// <remarks/>
        Unknown,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public enum DistanceMeasureType {
        
        /// <remarks/>
        THotelling,
        
        /// <remarks/>
        Residuals,
        
        /// <remarks/>
        Both,
        
        /// <remarks/>
        Combined,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public enum PCABlockPretreatmentType {
        
        /// <remarks/>
        MeanCenter,
        
        /// <remarks/>
        Autoscale,
        
        /// <remarks/>
        None,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public enum NLatentVariableMethodName {
        
        /// <remarks/>
        FixedNumber,
        
        /// <remarks/>
        VarianceExplained,
    }
}
