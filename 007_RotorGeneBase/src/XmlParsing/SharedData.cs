using System;
using System.Xml.Linq;
using Utilities.XmlParsing;

namespace RotorGeneBase.XmlParsing
{
    /// <summary>
    /// Settings shared by the whole profile: CalibrateBefore and the OptoDenatCalibrator block.
    /// </summary>
    public class SharedData
    {
        public SharedData()
        {
        }

        private Nullable<int> CalibrateBeforeField = null;
        public Nullable<int> CalibrateBefore
        {
            get { return CalibrateBeforeField; }
            set { CalibrateBeforeField = value; }
        }

        private OptoDenatCalibrator OptoDenatCalibratorField;
        public OptoDenatCalibrator OptoDenatCalibrator
        {
            get { return OptoDenatCalibratorField; }
            set { OptoDenatCalibratorField = value; }
        }

        /// <summary>
        /// Метод считывает данные из переданного в него как параметра XML элемента,
        /// содержащийся в котором данные используются для инициализации экземпляров полей
        /// класса SharedData и его производных объектов
        /// </summary>
        /// <param name="sharedData">XML-элемент, содержащий данные, которые будут использованы для инициализации
        /// переменных класса SharedData и его производных</param>
        public void ReadXml(XContainer sharedData)
        {
            if (sharedData == null)
                return;
            
            this.CalibrateBefore = LinqSerilizationUtils.GetElementIntValue(sharedData, "CalibrateBefore");
            // A new calibrator is created on every read, even when GetElementByName yields null.
            // Its own ReadXml then returns early and all its values stay null.
            this.OptoDenatCalibrator = new OptoDenatCalibrator();
            this.OptoDenatCalibrator.ReadXml(LinqSerilizationUtils.GetElementByName(sharedData, "OptoDenatCalibrator"));
        }

        /// <summary>
        /// OptoDenatCalibrator must be non-null, and the constructor does not create one. A
        /// SharedData that was never read therefore needs it assigned before writing. A null
        /// CalibrateBefore is written as an empty element.
        /// </summary>
        public void WriteXml(XContainer sharedData)
        {
            if (sharedData == null)
                return;

            sharedData.Add(new XElement("CalibrateBefore", CalibrateBefore));

            var optoDenatCalibrator = new XElement("OptoDenatCalibrator");
            sharedData.Add(optoDenatCalibrator);
            this.OptoDenatCalibrator.WriteXml(optoDenatCalibrator);
        }
    }
}
