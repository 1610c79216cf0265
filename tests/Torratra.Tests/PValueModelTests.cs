/*
 * Trains a P-value model through PValueModelController on ten made spectra of three Gaussian peaks
 * and checks it by reading the model's JSON back into a Predictor. Spectra pass through
 * SpectralMath.Normalize before prediction, so their random overall scale has no effect. The
 * training spectra must come out with p-values of at least 0.05, and a spectrum with one peak
 * moved must fall below 0.001. The tests also load the XML template the controller uses, both
 * unchanged and with one block input renamed, and feed the controller an empty set, where the
 * errors must name the cause.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IxbeRo.DataTypes;
using IxbeRo.Prediction;
using Torratra.Processing;
using Torratra.Processing.PValuePredictionModel;
using Xunit;

namespace Torratra.Tests
{
    /// <summary>
    /// The P-value model, by the path the training-set controller takes: made spectra of 1901 points from 400 cm-1.
    /// </summary>
    public class PValueModelTests
    {
        private const int Points = 1901;

        private static Torratra.DataTypes.Sample.Sample Spectrum(Random random, params double[] peakCenters)
        {
            // The scale is 1000 to 1200 and each peak height is within ±0.025 of 1. This
            // difference in height is the only spread between spectra apart from noise of ±0.001
            // relative to the scale. Peaks sit on a baseline of 0.2 rising by 0.0001 per point,
            // and each Gaussian has exp(-(i-c)²/50) at index i.
            double scale = 1000 * (1 + 0.2 * random.NextDouble());
            double[] heights = peakCenters.Select(c => 1 + 0.05 * (random.NextDouble() - 0.5)).ToArray();
            return new Torratra.DataTypes.Sample.Sample
            {
                SampleId = Guid.NewGuid(),
                Name = "made",
                Intensities = Enumerable.Range(0, Points).Select(i => (float)(scale * (0.2 + 0.0001 * i
                    + peakCenters.Select((c, p) => heights[p] * Math.Exp(-(i - c) * (i - c) / 50.0)).Sum()
                    + 0.002 * (random.NextDouble() - 0.5)))).ToList()
            };
        }

        private static List<Torratra.DataTypes.Sample.Sample> TrainingSet()
        {
            var random = new Random(7);
            // The fixed seed 7 makes the training set the same on every run. Every spectrum has
            // peaks at indices 600, 1000 and 1600.
            return Enumerable.Range(0, 10).Select(_ => Spectrum(random, 600, 1000, 1600)).ToList();
        }

        /// <summary>
        /// The p-values of the spectra, normalised as the controller does, by the model read back from its JSON.
        /// </summary>
        private static double[] PValues(string jsonModel, IEnumerable<Torratra.DataTypes.Sample.Sample> spectra)
        {
            var predictor = new Predictor(new MemoryStream(Encoding.UTF8.GetBytes(jsonModel)), Predictor.DeserialisationDataFormat.JSON);
            // An axis from 400 to 2300 in steps of 1 has 1901 points, the same as Points, so each
            // intensity index i maps to 400 + i cm-1.
            var axis = new AxisScale(400, 2300, 1);
            var data = new DataSet("test", "tester", axis, spectra.Select(s => (ISample)new IxbeRo.DataTypes.Sample(s.SampleId.ToString(), SpectralMath.Normalize(s.Intensities), axis)).ToList());
            // Each spectrum gives one result, and its p-value is the first value of the primary
            // result.
            return predictor.Predict(data).Select(r => r.PrimaryResult.Value[0]).ToArray();
        }

        [Fact]
        public void ModelFromTheDemoTemplatePassesItsTrainingSetAndFailsAnotherSpectrum()
        {
            var trainingSet = TrainingSet();

            var result = new PValueModelController().GeneratePValueModel("Pyridoxine", "tester", trainingSet);

            Assert.True(result.Pass, result.ErrorMessage);
            Assert.Contains("\"NumberOfPC\": 2", result.JsonModel);
            Assert.All(PValues(result.JsonModel, trainingSet), p => Assert.InRange(p, 0.05, 1));
            // This spectrum uses another seed, and its middle peak moves from index 1000 to 1100,
            // so the model must reject it.
            Assert.All(PValues(result.JsonModel, new[] { Spectrum(new Random(8), 600, 1100, 1600) }), p => Assert.InRange(p, 0, 0.001));

            var template = (IxbeRo.Prediction.PredictionModel)new System.Xml.Serialization.XmlSerializer(typeof(IxbeRo.Prediction.PredictionModel))
                .Deserialize(new StringReader(File.ReadAllText(new PValueModelController().ModelTemplatePath)));
            var blocks = template.SequenceBlock.Items.Select(b => b.GetType()).ToList();
            // Assigning the property its own value passes the blocks through it. The block types
            // and their order must come out unchanged.
            template.SequenceWithItemsAsProperties = template.SequenceWithItemsAsProperties;
            Assert.Equal(blocks, template.SequenceBlock.Items.Select(b => b.GetType()));
        }

        [Fact]
        public void TemplateWithAWrongBlockOrAnEmptyTrainingSetFails()
        {
            var controller = new PValueModelController();
            string template = File.ReadAllText(controller.ModelTemplatePath);
            controller.ModelTemplatePath = Path.Combine(Path.GetDirectoryName(controller.ModelTemplatePath), "WrongBlock_ModelTemplate.xml");
            // Renaming the input "blubb" to "nowhere" makes a block refer to an input that doesn't
            // exist. The copy is written beside the real template, which stays untouched.
            File.WriteAllText(controller.ModelTemplatePath, template.Replace("g:InputName=\"blubb\"", "g:InputName=\"nowhere\""));

            var wrongBlock = controller.GeneratePValueModel("Pyridoxine", "tester", TrainingSet());
            var empty = new PValueModelController().GeneratePValueModel("Pyridoxine", "tester", new List<Torratra.DataTypes.Sample.Sample>());

            Assert.False(wrongBlock.Pass);
            Assert.Contains("nowhere cannot be found", wrongBlock.ErrorMessage);
            Assert.Equal(string.Empty, wrongBlock.JsonModel);
            Assert.False(empty.Pass);
            Assert.Contains("Dataset is empty", empty.ErrorMessage);
        }
    }
}
