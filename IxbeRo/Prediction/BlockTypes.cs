namespace IxbeRo.Prediction {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public class velvivelConvolutionBlockType : blockType {
        
        private matrixType filterCoefficientsField;
        
        public matrixType FilterCoefficients {
            get {
                return this.filterCoefficientsField;
            }
            set {
                this.filterCoefficientsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public class velvivelDetrendBlockType : blockType {
        
        private byte detrendMethodField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public byte DetrendMethod {
            get {
                return this.detrendMethodField;
            }
            set {
                this.detrendMethodField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public class velvivelBaselineBlockType : blockType {
        
        private BaselineType baselineMethodField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public BaselineType BaselineMethod {
            get {
                return this.baselineMethodField;
            }
            set {
                this.baselineMethodField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public class velvivelNormalizationBlockType : blockType {
        
        private NormalizationType normalizationMethodField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public NormalizationType NormalizationMethod {
            get {
                return this.normalizationMethodField;
            }
            set {
                this.normalizationMethodField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public class velvivelRegressionVectorPredictBlockType : blockType {
        
        private matrixType regressionVectorField;
        
        public matrixType RegressionVector {
            get {
                return this.regressionVectorField;
            }
            set {
                this.regressionVectorField = value;
            }
        }
    }
}
