/*
 * Holds the desktop acquisition settings, each wrapped in a typed state that marks itself dirty
 * only when its value actually changes. Assigning an equal value, including the default in the
 * parameterless constructors, leaves the flag unchanged.
 */
using System;

namespace Torratra.Instruments.BridgeDevices.State_Objects
{
    public class DesktopAcquisitionState : IAcquisitionState
    {
        public DesktopAcquisitionState()
        {
            // Starting dirty makes the first push send every setting, whatever the individual
            // flags say.
            IsDirty = true;
            SteppersState = null;

            // Each setting starts at its type's default, and its own flag is unchanged because the
            // default equals the backing field.
            Method = new IntState();
            LaserPower = new IntState();

            Raster = new BoolState();
            Referencing = new BoolState();
            Calibrated = new BoolState();
            Baselining = new BoolState();
            AutoIntegration = new BoolState();
            InternalAverages = new IntState();

            IntegrationTime = new FloatState();
            MaxAutoIntegrationTime = new FloatState();
        }

        public bool IsDirty { get; set; }
        public IntState Method { get; set; }
        public IntState LaserPower { get; set; }
        public BoolState Raster { get; set; }
        public BoolState Referencing { get; set; }
        public BoolState Calibrated { get; set; }
        public BoolState Baselining { get; set; }
        public BoolState AutoIntegration { get; set; }
        public IntState InternalAverages { get; set; }
        public FloatState IntegrationTime { get; set; }
        public FloatState MaxAutoIntegrationTime { get; set; }
        public SteppersState SteppersState { get; set; }
    }

    public class BoolState : StateBase<bool>
    {
        private bool _value;

        public BoolState()
        {
            // Assigning false to a field that is already false returns early, so this constructor
            // does not mark the state dirty.
            Value = false;
        }

        public BoolState(bool value)
        {
            // Only true changes the field here, so only BoolState(true) starts dirty.
            Value = value;
        }

        public override bool Value
        {
            get => _value;
            set
            {
                // Setting dirty only on a real change lets the acquisition push skip settings that
                // were not modified.
                if (_value.Equals(value))
                {
                    return;
                }
                _value = value;
                IsDirty = true;
            }
        }
    }

    public class FloatState : StateBase<float>
    {
        private float _value;

        public FloatState()
        {
            Value = 0f;
        }
        public FloatState(float value)
        {
            Value = value;
        }

        public override float Value
        {
            get => _value;
            set
            {
                // float.Equals treats NaN as equal to NaN, so assigning NaN twice marks the state
                // dirty only once.
                if (_value.Equals(value))
                {
                    return;
                }
                _value = value;
                IsDirty = true;
            }
        }
    }

    public class IntState : StateBase<int>
    {
        private int _value;

        public IntState()
        {
            Value = 0;
        }

        public IntState(int value)
        {
            // A non-zero value marks the state dirty at construction, while IntState(0) does not.
            Value = value;
        }

        public override int Value
        {
            get => _value;
            set
            {
                if (_value.Equals(value))
                {
                    return;
                }
                _value = value;
                IsDirty = true;
            }
        }
    }
}
