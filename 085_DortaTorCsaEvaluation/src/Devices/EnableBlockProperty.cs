/*
 * Exposes a block's boolean enable state. The value is held locally when the property is unbound,
 * or in a DeviceParameterEnable wrapper when it is bound to a device parameter. The wrapper is
 * taken from the device's enable hierarchy or created on demand, and it is built lazily on first
 * access. It is unsubscribed and disposed whenever the binding, the inversion flag or the object's
 * lifetime changes, so the next read rebuilds it. The wrapper's EnabledStateChanged event is
 * passed on as IsEnabled change notifications.
 */
using System;
using DortaTor.Csa.Evaluation.Devices.Parameters;

namespace DortaTor.Csa.Evaluation.Devices
{
    public sealed class EnableBlockProperty : BlockProperty< bool >
    {
        #region Public Properties

        public bool IsEnabled
        {
            // With no bound parameter the getter falls back to unboundValue, which starts as true.
            get => EnableWrapper != null ? EnableWrapper.IsEnabled : unboundValue;
            set
            {
                if(EnableWrapper != null)
                {
                    EnableWrapper.IsEnabled = value;
                    // Only enabling calls BubbleEnabled; disabling just sets the wrapper's own
                    // state.
                    if (value == true )
                    {
                        EnableWrapper.BubbleEnabled();
                    }
                }
                else
                {
                    // In the bound branch no notification is raised here; it comes from the
                    // EnabledStateChanged handler when the wrapper raises that event.
                    unboundValue = value;
                    OnPropertyChanged( "IsEnabled" );
                }
            }
        }

        public bool IsPropertyInverted
        {
            get => isPropertyInverted;
            set
            {
                if ( isPropertyInverted != value )
                {
                    // Dropping the wrapper makes the next access rebuild it, because a newly
                    // created wrapper receives IsPropertyInverted in its constructor.
                    EnableWrapper = null;
                    isPropertyInverted = value;
                    OnPropertyChanged( "IsPropertyInverted" );
                    OnPropertyChanged( "IsEnabled" );
                }
            }
        }

        public bool AllowPropertyInvertedSpecification {
            // Inversion may be chosen only for a bound property whose block has no device, or
            // whose parameter has no entry in the device's enable hierarchy.
            get => HasBinding && ( Block.Device == null || Block.Device.EnableHierarchy[ BindToDeviceParameter ] == null );
        }

        #endregion

        #region Private Properties

        private DeviceParameterEnable enableWrapper;
        private bool isPropertyInverted;
        private bool unboundValue = true;

        #endregion

        #region Private Methods

        private DeviceParameterEnable EnableWrapper
        {
            get
            {
                if( enableWrapper == null && BindToDeviceParameter != null )
                {
                    // For a paged parameter, the wrapper at BindToDeviceParameterPageIndex is used
                    // instead of the paged parameter itself.
                    var paged = BindToDeviceParameter as IPagedDeviceParameter;
                    var parameter = paged != null
                        ? paged.Wrappers[BindToDeviceParameterPageIndex]
                        : BindToDeviceParameter;

                    if( Block.Device != null )
                        enableWrapper = Block.Device.EnableHierarchy[ parameter ];

                    // When there is no device or no hierarchy entry, a standalone wrapper is
                    // created with the current inversion flag.
                    enableWrapper = enableWrapper ?? new DeviceParameterEnable( null, parameter, IsPropertyInverted, Block.Device );

                    // The handler is attached once per newly obtained wrapper and detached in the
                    // setter before that wrapper is replaced.
                    enableWrapper.EnabledStateChanged += EnableWrapperOnEnabledStateChanged;
                }
                return enableWrapper;
            }
            set
            {
                // Only a different wrapper triggers the unsubscribe, the dispose and the IsEnabled
                // notification; AllowPropertyInvertedSpecification is notified in either case.
                if( ! Equals( enableWrapper, value ) )
                {
                    if(enableWrapper != null)
                    {
                        enableWrapper.EnabledStateChanged -= EnableWrapperOnEnabledStateChanged;
                        enableWrapper.Dispose();
                    }
                    enableWrapper = value;
                    OnPropertyChanged( "IsEnabled" );
                }
                OnPropertyChanged( "AllowPropertyInvertedSpecification" );
            }
        }

        #endregion

        protected override void Dispose( bool disposing )
        {
            if( disposing )
                EnableWrapper = null;
            base.Dispose( disposing );
        }

        #region Protected Methods

        protected override void ProcessPropertyBinding( )
        {
            base.ProcessPropertyBinding();
            // Rebinding discards the old wrapper so that it is rebuilt for the new parameter on
            // next access.
            EnableWrapper = null;
            OnPropertyChanged( "IsEnabled" );
        }

        #endregion

        #region Constructors

        public EnableBlockProperty( Block block, string name )
            : base( block, name )
        {
        }

        #endregion

        #region Event Handlers

        private void EnableWrapperOnEnabledStateChanged( object sender, EventArgs< bool > eventArgs )
        {
            OnPropertyChanged( "IsEnabled" );
        }

        #endregion
    }
}
