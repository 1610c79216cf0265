namespace IxbeRo.Prediction {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public class matrixType {
        
        private string valueField;
        
        private matrixTypeDataFormat dataFormatField;
        
        private int noOfRowField;
        
        private int noOfColumnField;

        private bool columnMajorField;

        private int lenghtOfBlockField;
        
        private bool lenghtOfBlockFieldSpecified;
        
        private int indexStartField;
        
        private bool indexStartFieldSpecified;
        
        private string externalReferenceField;
        
        private bool isBase64EncodedField;
        
        public static bool isColumnMajor = true;

        public matrixType() { 
                
        }

        /// <summary>
        /// Takes in a 2-d double array, and serializes to base64. This should be the preferred constructor whenever possible
        /// Column major format is assumed, since ModelBuilder is always column major
        /// </summary>
        public matrixType(double[,] inData, matrixTypeDataFormat numberFormat) {
            NoOfRow = inData.GetLength(0);
            NoOfColumn = inData.GetLength(1);
            IsBase64Encoded = true;
            ColumnMajor = isColumnMajor;
            DataFormat = numberFormat;
            double[] flat = FlattenMatrix(inData, isColumnMajor);

            switch (numberFormat) {
                case matrixTypeDataFormat.@double:
                    Value = DoubleArrayToBase64(flat);
                    break;
                case matrixTypeDataFormat.@float:
                default:
                    throw new System.ArgumentException("number format not supported: " + numberFormat.ToString());
            }
        }

        /// <summary>
        /// Takes in 1d double array, and serializes to base64, treating it as a column matrix
        /// </summary>
        public matrixType(double[] inData, matrixTypeDataFormat numberFormat) : this(ExpandToMatrix(inData, inData.Length, 1, matrixType.isColumnMajor), numberFormat) { }

        internal static string DoubleArrayToBase64(double[] inData) {
            byte[] byteArray = new byte[inData.Length * sizeof(double)];
            System.Buffer.BlockCopy(inData, 0, byteArray, 0, byteArray.Length);
            return System.Convert.ToBase64String(byteArray);
        }

        internal static string DoubleArrayToBase64_singlePrecision(double[] inData) {
            // could not believe this was the way to convert an array to a single precision.
            float[] singlePrecisionArray = new float[inData.Length];
            for (int i = 0; i < inData.Length; i++) {
                singlePrecisionArray[i] = System.Convert.ToSingle(inData[i]);
            }

            byte[] byteArray = new byte[singlePrecisionArray.Length * sizeof(float)];
            System.Buffer.BlockCopy(singlePrecisionArray, 0, byteArray, 0, byteArray.Length);
            return System.Convert.ToBase64String(byteArray);
        }

        internal static double[] FlattenMatrix(double[,] inData, bool isColumnMajor) {
            int noOfRow = inData.GetLength(0);
            int noOfCol = inData.GetLength(1);
            double[] outData = new double[noOfRow * noOfCol];

            for (int i = 0; i < noOfRow; i++) {
                for (int j = 0; j < noOfCol; j++) {
                    if (isColumnMajor) {
                        outData[j * noOfRow + i] = inData[i, j];
                    }
                    else { // row major
                        outData[i * noOfCol + j] = inData[i, j];
                    }
                }
            }

            return outData;
        }

        internal static double[] FlattenMatrix(double[] inData, bool isColumnMajor) {
            return inData;
        }

        internal static double[,] ExpandToMatrix(double[] inDat, int nrow, int ncol, bool isColumnMajor) {
            if (nrow * ncol != inDat.Length) {
                throw new System.ArgumentException("ncols * nrows does not equal the number of elements");
            }
            double[,] result = new double[nrow, ncol];
            for (int i = 0; i < nrow; i++) {
                for (int j = 0; j < ncol; j++) {
                    if (isColumnMajor) {
                        result[i, j] = inDat[j * nrow + i];
                    }
                    else {
                        result[i, j] = inDat[i * ncol + j];
                    }
                }
            }
            return result;
        }
        
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public matrixTypeDataFormat DataFormat {
            get {
                return this.dataFormatField;
            }
            set {
                this.dataFormatField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int NoOfRow {
            get {
                return this.noOfRowField;
            }
            set {
                this.noOfRowField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int NoOfColumn {
            get {
                return this.noOfColumnField;
            }
            set {
                this.noOfColumnField = value;
            }
        }

        [XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool ColumnMajor {
            get {
                return columnMajorField;
            }
            set {
                columnMajorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int LenghtOfBlock {
            get {
                return this.lenghtOfBlockField;
            }
            set {
                this.lenghtOfBlockField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LenghtOfBlockSpecified {
            get {
                return this.lenghtOfBlockFieldSpecified;
            }
            set {
                this.lenghtOfBlockFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int IndexStart {
            get {
                return this.indexStartField;
            }
            set {
                this.indexStartField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IndexStartSpecified {
            get {
                return this.indexStartFieldSpecified;
            }
            set {
                this.indexStartFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string ExternalReference {
            get {
                return this.externalReferenceField;
            }
            set {
                this.externalReferenceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public bool IsBase64Encoded {
            get {
                return this.isBase64EncodedField;
            }
            set {
                this.isBase64EncodedField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/Gandalf")]
    [XmlRootAttribute(Namespace="http://tempuri.org/Gandalf", IsNullable=false)]
    public class PredictionModel {
        
        private modelGroupType modelGroupField;
        
        private spectralRangeType inBaseField;
        
        private sequenceBlockType sequenceBlockField;

        private string schemaVersionField;

        private string nameField;
        
        private string creatorField;
        
        private string dateTimeField;
        
        private string commentField;
        
        private string gUIDField;
        
        private spectralRangeUnitType axisUnitField;

        private string targetSubstanceField;

        public PredictionModel() {
            this.schemaVersionField = "0.1";
            this.targetSubstanceField = "unknown";
        }
        
        public modelGroupType ModelGroup {
            get {
                return this.modelGroupField;
            }
            set {
                this.modelGroupField = value;
            }
        }

        public spectralRangeType InBase {
            get {
                return this.inBaseField;
            }
            set {
                this.inBaseField = value;
            }
        }

        public sequenceBlockType SequenceBlock {
            get {
                return this.sequenceBlockField;
            }
            set {
                this.sequenceBlockField = value;
            }
        }

        [System.Xml.Serialization.XmlAttribute(Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.DefaultValue("0.1")]
        public string SchemaVersion {
            get {
                return this.schemaVersionField;
            }
            set {
                this.schemaVersionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string Creator {
            get {
                return this.creatorField;
            }
            set {
                this.creatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string DateTime {
            get {
                return this.dateTimeField;
            }
            set {
                this.dateTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string GUID {
            get {
                return this.gUIDField;
            }
            set {
                this.gUIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public spectralRangeUnitType AxisUnit {
            get {
                return this.axisUnitField;
            }
            set {
                this.axisUnitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.DefaultValueAttribute("unknown")]
        public string TargetSubstance {
            get {
                return this.targetSubstanceField;
            }
            set {
                this.targetSubstanceField = value;
            }
        }

        /// <summary>
        /// Makes a deep copy through a serialization round trip, leaving 'this' unaltered.
        /// </summary>
        internal PredictionModel DeepClone() {
            using (var ms = new System.IO.MemoryStream()) {
                System.Xml.Serialization.XmlSerializer formatter2 = new System.Xml.Serialization.XmlSerializer(typeof(PredictionModel));
                formatter2.Serialize(ms, this);
                System.Xml.Serialization.XmlSerializer formatter = new System.Xml.Serialization.XmlSerializer(typeof(PredictionModel));
                ms.Position = 0;
                var retVal = (PredictionModel)formatter.Deserialize(ms);
                ms.Dispose();
                ms.Close();
                return retVal;
            }
        }

        /// <summary>
        /// Wrap the sequence into this format to make working with sequences easier
        /// </summary>
        [XmlIgnore()]
        public SequenceInPropertyFormat SequenceWithItemsAsProperties {
            get {
                return new SequenceInPropertyFormat(this.SequenceBlock);
            }
            set {
                this.SequenceBlock = new sequenceBlockType(value);
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public class spectralRangeType {
        
        private double axisStartField;
        
        private double axisEndField;
        
        private double axisDeltaField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public double AxisStart {
            get {
                return this.axisStartField;
            }
            set {
                this.axisStartField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public double AxisEnd {
            get {
                return this.axisEndField;
            }
            set {
                this.axisEndField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public double AxisDelta {
            get {
                return this.axisDeltaField;
            }
            set {
                this.axisDeltaField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public class NumberOfLatentVariablesMethodType {
        
        private NLatentVariableMethodName methodField;
        
        private double valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public NLatentVariableMethodName Method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public double Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public class PCAModelType {
        
        private matrixType xRefField;
        
        private matrixType xStdField;
        
        private matrixType loadingsField;
        
        private matrixType scoresField;
        
        private matrixType eigenValField;
        
        private int numberOfTrainSpectraField;
        
        private int numberOfPCField;
        
        public matrixType XRef {
            get {
                return this.xRefField;
            }
            set {
                this.xRefField = value;
            }
        }
        
        public matrixType XStd {
            get {
                return this.xStdField;
            }
            set {
                this.xStdField = value;
            }
        }
        
        public matrixType Loadings {
            get {
                return this.loadingsField;
            }
            set {
                this.loadingsField = value;
            }
        }
        
        public matrixType Scores {
            get {
                return this.scoresField;
            }
            set {
                this.scoresField = value;
            }
        }
        
        public matrixType EigenVal {
            get {
                return this.eigenValField;
            }
            set {
                this.eigenValField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int NumberOfTrainSpectra {
            get {
                return this.numberOfTrainSpectraField;
            }
            set {
                this.numberOfTrainSpectraField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public int NumberOfPC {
            get {
                return this.numberOfPCField;
            }
            set {
                this.numberOfPCField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlIncludeAttribute(typeof(sequenceBlockType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(velvivelConvolutionBlockType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(velvivelDetrendBlockType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(velvivelBaselineBlockType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(velvivelNormalizationBlockType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(velvivelRegressionVectorPredictBlockType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ModelBuilderDirective_velvivelPCAPredictBlockType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(velvivelPCAPredictBlockType))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public class blockType {
        
        private string blockNameField;
        
        private string inputNameField;
        
        private string outputNameField;

        private bool isPrimaryField;
        
        private bool isSecondaryField;
        
        public blockType() {
            this.blockNameField = "n/a";
            this.isPrimaryField = false;
            this.isSecondaryField = false;
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.DefaultValueAttribute("n/a")]
        public string BlockName {
            get {
                return this.blockNameField;
            }
            set {
                this.blockNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string InputName {
            get {
                return this.inputNameField;
            }
            set {
                this.inputNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string OutputName {
            get {
                return this.outputNameField;
            }
            set {
                this.outputNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IsPrimary {
            get {
                return this.isPrimaryField;
            }
            set {
                this.isPrimaryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool IsSecondary {
            get {
                return this.isSecondaryField;
            }
            set {
                this.isSecondaryField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public class sequenceBlockType : blockType {
        
        private blockType[] itemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("ConvolutionBlock", typeof(velvivelConvolutionBlockType))]
        [System.Xml.Serialization.XmlElementAttribute("DetrendBlock", typeof(velvivelDetrendBlockType))]
        [System.Xml.Serialization.XmlElementAttribute("ModelBuilderDirective_PCAPredictBlock", typeof(ModelBuilderDirective_velvivelPCAPredictBlockType))]
        [System.Xml.Serialization.XmlElementAttribute("PCAPredictBlock", typeof(velvivelPCAPredictBlockType))]
        [System.Xml.Serialization.XmlElementAttribute("RegressionVectorPredictBlock", typeof(velvivelRegressionVectorPredictBlockType))]
        public blockType[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }

        public sequenceBlockType(SequenceInPropertyFormat propertySequence) {
            var tmp = new System.Collections.Generic.List<blockType>();
            if (propertySequence.ConvolutionBlock != null) {
                tmp.Add(propertySequence.ConvolutionBlock);
            }
            if (propertySequence.DetrendBlock != null) {
                tmp.Add(propertySequence.DetrendBlock);
            }
            if (propertySequence.ModelBuilderDirective_PCAPredictBlock != null) {
                tmp.Add(propertySequence.ModelBuilderDirective_PCAPredictBlock);
            }
            if (propertySequence.PCAPredictBlock != null) {
                tmp.Add(propertySequence.PCAPredictBlock);
            }
            if (propertySequence.RegressionVectorPredictBlock != null) {
                tmp.Add(propertySequence.RegressionVectorPredictBlock);
            }

            this.Items = tmp.ToArray();
            this.BlockName = propertySequence.BlockName;
            this.InputName = propertySequence.InputName;
            this.OutputName = propertySequence.OutputName;
            this.IsPrimary = propertySequence.IsPrimary;
            this.IsSecondary = propertySequence.IsSecondary;
        }

        public sequenceBlockType() {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public class ModelBuilderDirective_velvivelPCAPredictBlockType : blockType {
        
        private NumberOfLatentVariablesMethodType numberOfLatentVariablesMethodField;
        
        private DistanceMeasureType distanceMeasureField;

        private PCABlockPretreatmentType pCABlockPretreatmentField;

        public NumberOfLatentVariablesMethodType NumberOfLatentVariablesMethod {
            get {
                return this.numberOfLatentVariablesMethodField;
            }
            set {
                this.numberOfLatentVariablesMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public DistanceMeasureType DistanceMeasure {
            get {
                return this.distanceMeasureField;
            }
            set {
                this.distanceMeasureField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public PCABlockPretreatmentType PCABlockPretreatment {
            get {
                return this.pCABlockPretreatmentField;
            }
            set {
                this.pCABlockPretreatmentField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/Gandalf")]
    public class velvivelPCAPredictBlockType : blockType {
        
        private PCAModelType modelField;
        
        private DistanceMeasureType distanceMeasureField;
        
        private double thresholdField;

        private PCABlockPretreatmentType pCABlockPretreatmentField;
        
        public PCAModelType Model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public DistanceMeasureType DistanceMeasure {
            get {
                return this.distanceMeasureField;
            }
            set {
                this.distanceMeasureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public double Threshold {
            get {
                return this.thresholdField;
            }
            set {
                this.thresholdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public PCABlockPretreatmentType PCABlockPretreatment {
            get {
                return this.pCABlockPretreatmentField;
            }
            set {
                this.pCABlockPretreatmentField = value;
            }
        }
    }

    /// <summary>
    /// This class flattens and reorganizes the sequence for ease of use with traversal, switching, etc
    /// </summary>
    public class SequenceInPropertyFormat : sequenceBlockType {
        public velvivelPCAPredictBlockType PCAPredictBlock { get; set; }
        public ModelBuilderDirective_velvivelPCAPredictBlockType ModelBuilderDirective_PCAPredictBlock { get; set; }
        public velvivelRegressionVectorPredictBlockType RegressionVectorPredictBlock { get; set; }
        public velvivelConvolutionBlockType ConvolutionBlock { get; set; }
        public velvivelDetrendBlockType DetrendBlock { get; set; }
        public velvivelNormalizationBlockType NormalizationBlock { get; set; }
        public velvivelBaselineBlockType BaselineBlock { get; set; }

    

        public SequenceInPropertyFormat(sequenceBlockType baseSequence) : base() {
            if (baseSequence != null) {
                this.BlockName = baseSequence.BlockName;
                this.InputName = baseSequence.InputName;
                this.OutputName = baseSequence.OutputName;
                this.IsPrimary = baseSequence.IsPrimary;
                this.IsSecondary = baseSequence.IsSecondary;

                // promote the children
                this.Items = null;
                foreach (var child in baseSequence.Items ?? new blockType[0]) {
                    var type = child.GetType();
                    if (type == typeof(velvivelDetrendBlockType)) {
                        this.DetrendBlock = (velvivelDetrendBlockType)(object)child;
                    }
                    else if (type == typeof(velvivelConvolutionBlockType)) {
                        this.ConvolutionBlock = (velvivelConvolutionBlockType)(object)child;
                    }
                    else if (type == typeof(ModelBuilderDirective_velvivelPCAPredictBlockType)) {
                        this.ModelBuilderDirective_PCAPredictBlock = (ModelBuilderDirective_velvivelPCAPredictBlockType)(object)child;
                    }
                    else if (type == typeof(velvivelPCAPredictBlockType)) {
                        this.PCAPredictBlock = (velvivelPCAPredictBlockType)(object)child;
                    }
                    else if (type == typeof(velvivelRegressionVectorPredictBlockType)) {
                        this.RegressionVectorPredictBlock = (velvivelRegressionVectorPredictBlockType)(object)child;
                    }
                }
            }
        }
    }
}
