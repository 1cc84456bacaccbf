using System;
using System.Collections.Generic;
using System.Linq;

namespace DX80
{
    /// <summary>
    /// Node-level view of a radio. System parameters live in DeviceParameters keyed by
    /// NodeSystemParameters, where null means never set, and each setter marks its entry in
    /// DeviceParametersToWrite. The five boolean failover properties all share the single
    /// DefOutputConditionLink bitmask.
    /// </summary>
    public class Node : Radio
        {
        //Miscellaneous node info

            /// <summary>
            /// Derived from base class to properly default the name for node deviecs.
            ///     This should only be read when writing the name by clicking on the save icon
            /// </summary>
            public static new string DefaultName
            {
                get
                {
                    // Static members are not virtual, so this value is seen only through
                    // Node.DefaultName; Radio.DefaultName still returns the base value.
                    return "NONE";
                }
            }

            /// <summary>
            /// Dictionary containing all system parameters as described in the NodeSystemParameters enum.
            ///     Uses null to represent a value that has not been set (default)
            /// </summary>
            public Dictionary<NodeSystemParameters, ushort?> DeviceParameters
            {
                // Holds one entry per NodeSystemParameters member from construction on, so indexer
                // reads never throw. Entries are reset to null, never removed.
                get;
                private set;
            }

            /// <summary>
            /// Gets a dictionary of NodeSystemParameters and bool that indicates that the value should be writen
            /// </summary>
            public Dictionary<NodeSystemParameters, bool> DeviceParametersToWrite
            {
                private set;
                get;
            }

            /// <summary>
            /// Gets or sets the current node health indicating the current mode
            /// </summary>
            public NodeHealth CurrentNodeHealth
            {
                get
                {
                    // An unset parameter reads as Polled, so a fresh or cleared node shows Polled
                    // without anything being queued for writing.
                    if (DeviceParameters[NodeSystemParameters.NodeHealthLink] == null)
                        return NodeHealth.Polled;

                    return (NodeHealth)DeviceParameters[NodeSystemParameters.NodeHealthLink];
                }

                set
                {
                    // The parameter is marked for writing on every assignment, even when the new
                    // value equals the old one.
                    DeviceParameters[NodeSystemParameters.NodeHealthLink] = (ushort)value;
                    DeviceParametersToWrite[NodeSystemParameters.NodeHealthLink] = true;

                    OnPropertyChanged(nameof(CurrentNodeHealth));
                }
            }

            /// <summary>
            /// Controls the update interval for timer operation
            /// </summary>
            public RXInterval RXTime
            {
                get
                {
                    // An unset value reads as Full.
                    if (DeviceParameters[NodeSystemParameters.RXSyncLink] == null)
                        return RXInterval.Full;

                    return (RXInterval)DeviceParameters[NodeSystemParameters.RXSyncLink];
                }

                set
                {
                    DeviceParameters[NodeSystemParameters.RXSyncLink] = (ushort)value;
                    DeviceParametersToWrite[NodeSystemParameters.RXSyncLink] = true;

                    OnPropertyChanged(nameof(RXTime));
                }
            }

            /// <summary>
            /// Gets or sets the writeback of if a host has failed and is no longer transmitting on the network.
            /// </summary>
            public bool HostLinkFailure
            {
                get
                {
                    // All five failover flags read one bit each from the same mask. An unset mask
                    // reads as 0, so every flag reads false.
                    return (((DefaultOutputConditions)(DeviceParameters[NodeSystemParameters.DefOutputConditionLink] ?? 0)).HasFlag(DefaultOutputConditions.HostLinkFail));
                }
                set
                {
                    // Changing one flag rewrites the whole shared mask and marks it for writing;
                    // the other flags keep their bits.
                    SetDefaultOutParams(DefaultOutputConditions.HostLinkFail, value);

                    OnPropertyChanged(nameof(HostLinkFailure));
                }
            }

            /// <summary>
            /// Gets or sets the writeback of if a node has failed and is no longer transmitting on the network.
            /// </summary>
            public bool NodeLinkFailure
            {
                get
                {
                    return (((DefaultOutputConditions)(DeviceParameters[NodeSystemParameters.DefOutputConditionLink] ?? 0)).HasFlag(DefaultOutputConditions.NodeLinkFail));
                }
                set
                {
                    SetDefaultOutParams(DefaultOutputConditions.NodeLinkFail, value);

                    OnPropertyChanged(nameof(NodeLinkFailure));
                }
            }

            /// <summary>
            /// Gets or sets the writeback when the gateway is no longer providing sync on the network.
            /// </summary>
            public bool GatewayLinkFailure
            {
                get
                {
                    return (((DefaultOutputConditions)(DeviceParameters[NodeSystemParameters.DefOutputConditionLink] ?? 0)).HasFlag(DefaultOutputConditions.GatewayLinkFail));
                }
                set
                {
                    SetDefaultOutParams(DefaultOutputConditions.GatewayLinkFail, value);

                    OnPropertyChanged(nameof(GatewayLinkFailure));
                }
            }

            /// <summary>
            /// Gets or sets the default writeback when node has just powered up
            /// </summary>
            public bool PowerUp
            {
                get
                {
                    return (((DefaultOutputConditions)(DeviceParameters[NodeSystemParameters.DefOutputConditionLink] ?? 0)).HasFlag(DefaultOutputConditions.PowerUp));
                }
                set
                {
                    SetDefaultOutParams(DefaultOutputConditions.PowerUp, value);

                    OnPropertyChanged(nameof(PowerUp));
                }
            }

            /// <summary>
            /// Gets or sets the default writeback when node is out of sync with gateway
            /// </summary>
            public bool OutOfSync
            {
                get
                {
                    return (((DefaultOutputConditions)(DeviceParameters[NodeSystemParameters.DefOutputConditionLink] ?? 0)).HasFlag(DefaultOutputConditions.OutOfSync));
                }
                set
                {
                    SetDefaultOutParams(DefaultOutputConditions.OutOfSync, value);
                    OnPropertyChanged(nameof(OutOfSync));
                }
            }

            /// <summary>
            /// Returns true if this device is populated with information or is the master device
            /// </summary>
            public override bool InUse
            {
                get
                {
                    // A node counts as in use if the base says so or if any system parameter has
                    // been set, even to 0.
                    bool res = base.InUse;

                    if (!res)
                    {
                        foreach (ushort? temp in this.DeviceParameters.Values)
                        {
                            if (temp != null)
                            {
                                res = true;
                                break;
                            }
                        }
                    }

                    return res;
                }
            }


            /// <summary>
            /// Default contsructor for Node class
            /// </summary>
            public Node(int id) : base(id)
            {
                ConstructorActions();
            }
            

            /// <summary>
            /// Performs all actions common to all constructors (one shared construction method)
            /// </summary>
            private void ConstructorActions()
            {
                DeviceParameters = new Dictionary<NodeSystemParameters, ushort?>();
                DeviceParametersToWrite = new Dictionary<NodeSystemParameters, bool>();

                // One entry per enum member in both dictionaries; Clear and ShallowCopy index
                // these keys and rely on them already existing.
                foreach (NodeSystemParameters param in Enum.GetValues(typeof(NodeSystemParameters)))
                {
                    DeviceParameters.Add(param, null);

                    DeviceParametersToWrite.Add(param, false);
                }
            }

            /// <summary>
            /// Sets a node level failover parameter, recreates the value and flags the value to write
            /// </summary>
            /// <param name="theCond">The conditon being modified</param>
            /// <param name="theVal">The value to be set (true to set)</param>
            private void SetDefaultOutParams(DefaultOutputConditions theCond, bool theVal)
            {
                // A null mask is treated as 0, so the first flag set on an unset mask produces a
                // mask holding only that bit. Clearing a bit on an unset mask stores 0, which from
                // then on makes InUse true.
                if (theVal)
                    DeviceParameters[NodeSystemParameters.DefOutputConditionLink] = (ushort)((DeviceParameters[NodeSystemParameters.DefOutputConditionLink] ?? 0) | (ushort)(theCond));
                else
                    DeviceParameters[NodeSystemParameters.DefOutputConditionLink] = (ushort)((DeviceParameters[NodeSystemParameters.DefOutputConditionLink] ?? 0) & ~(ushort)(theCond));

                DeviceParametersToWrite[NodeSystemParameters.DefOutputConditionLink] = true;
            }

            /// <summary>
            /// Resets the node to default settings clearing all IO and system parameters
            /// </summary>
            public override void Clear()
            {
                // Base state is cleared first. NotifyAll at the end then refreshes bindings for
                // both base and node properties with the default values.
                base.Clear();

                foreach (NodeSystemParameters param in Enum.GetValues(typeof(NodeSystemParameters)))
                {
                    DeviceParameters[param] = null;
                    DeviceParametersToWrite[param] = false;
                }

                NotifyAll();
            }

            /// <summary>
            /// Copies the name, system parameters and IO point settings from another node
            /// </summary>
            /// <param name="copyFrom">The node to copy from</param>
            public void ShallowCopy(Node copyFrom)
            {
                Name = copyFrom.Name;

                foreach (NodeSystemParameters param in Enum.GetValues(typeof(NodeSystemParameters)))
                {
                    // For two nodes built by the same constructor these key checks always pass.
                    // Only the values are copied; this node's write flags keep their current
                    // state.
                    if (DeviceParameters.ContainsKey(param))
                    {
                        if (copyFrom.DeviceParameters.ContainsKey(param))
                            DeviceParameters[param] = copyFrom.DeviceParameters[param];
                        else
                            DeviceParameters[param] = null;
                    }
                }

                // Assumes both nodes have at least six input and six output points.
                for (int i = 0; i < 6; i++)
                {
                    InputPoints[i].ShallowCopy(copyFrom.InputPoints[i]);
                    OutputPoints[i].ShallowCopy(copyFrom.OutputPoints[i]);
                }

                NotifyAll();
            }

            /// <summary>
            /// Returns all properties bound to the UI to their value.  Useful for binding.
            /// </summary>
            public override void NotifyAll()
            {
                // Must list every property derived from DeviceParameters; a property without a
                // line here does not refresh after Clear or ShallowCopy.
                OnPropertyChanged(nameof(CurrentNodeHealth));
                OnPropertyChanged(nameof(RXTime));
                OnPropertyChanged(nameof(PowerUp));
                OnPropertyChanged(nameof(OutOfSync));
                OnPropertyChanged(nameof(HostLinkFailure));
                OnPropertyChanged(nameof(NodeLinkFailure));
                OnPropertyChanged(nameof(GatewayLinkFailure));

                base.NotifyAll();
            }
        }
    }
