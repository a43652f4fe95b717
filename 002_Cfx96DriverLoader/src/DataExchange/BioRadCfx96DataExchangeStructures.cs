/*
 * Defines two serializable data carriers for the CFX96 driver, one for experiment progress and one
 * for measurement results. Both are plain property bags with no logic or validation, so any
 * consistency between their fields rests with whoever fills them. Because they are serializable
 * and do not derive from MarshalByRefObject, instances can be marshaled by value, and the
 * monitor's status and measurement events pass them along.
 */
using System;
using System.Collections.Generic;

namespace Cfx96DriverLoader.DataExchange
{
    /// <summary>
    /// Данные статуса эксперимента.
    /// </summary>
    [Serializable]
    public class BioRadCfx96ExperimentStatusData
    {
        #region object used methods

        /// <summary>
        /// Counters are stored without checks, and a new instance reports zero for all four until
        /// they are set.
        /// </summary>
        private int _stepsCount;
        private int _currentStep;
        private int _repeatCount;
        private int _currentRepeat;
        /// <summary>
        /// Remaining times are held as ready-made strings rather than TimeSpan values, and they
        /// start as null.
        /// </summary>
        private string _stepRemainingTime;
        private string _remainingTime;

        public BioRadCfx96ExperimentStatusData()
        {
        }

        /// <summary>
        /// Количество шагов.
        /// </summary>
        public int StepsCount
        {
            get
            {
                return _stepsCount;
            }
            set
            {
                _stepsCount = value;
            }
        }
        /// <summary>
        /// Текущий шаг.
        /// </summary>
        public int CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                _currentStep = value;
            }
        }
        /// <summary>
        /// Количество повторений.
        /// </summary>
        public int RepeatCount
        {
            get
            {
                return _repeatCount;
            }
            set
            {
                _repeatCount = value;
            }
        }

        /// <summary>
        /// Текущее повторение.
        /// </summary>
        public int CurrentRepeat
        {
            get
            {
                return _currentRepeat;
            }
            set
            {
                _currentRepeat = value;
            }
        }
        /// <summary>
        /// Оставшееся время выполнения шага.
        /// </summary>
        public string StepRemainingTime
        {
            get
            {
                return _stepRemainingTime;
            }
            set
            {
                _stepRemainingTime = value;
            }
        }
        /// <summary>
        /// Оставшееся время выполнения эксперимента.
        /// </summary>
        public string RemainingTime
        {
            get
            {
                return _remainingTime;
            }
            set
            {
                _remainingTime = value;
            }
        }

        #endregion
    }


    /// <summary>
    /// Measurement snapshot that pairs a cycle count with a list of per-series data.
    /// </summary>
    [Serializable]
    public class BioRadCfx96MeasureData
    {
        #region object used methods

        private int cyclesCount;

        /// <summary>
        /// Setting replaces the whole list, null included, so readers of Series after an assignment
        /// see exactly what was stored.
        /// </summary>
        public List<BioRadCfx96MeasureSerieData> Series
        {
            get { return this.series; }
            set { this.series = value; }
        }

        public int CyclesCount
        {
            get { return this.cyclesCount; }
            set { this.cyclesCount = value; }
        }

        /// <summary>
        /// Initialized at construction, so an instance whose Series is never set exposes an empty
        /// list rather than null.
        /// </summary>
        private List<BioRadCfx96MeasureSerieData> series = new List<BioRadCfx96MeasureSerieData>();

        #endregion
    }
}
