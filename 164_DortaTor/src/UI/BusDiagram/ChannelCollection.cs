/*
 * Data model for the bus diagram: a typed list of channels, each with a label, a mode and its own
 * typed list of transitions. Each transition holds a start, length, level, label and color. Both
 * collections derive from CollectionBase and add only a typed Add and indexer over its inner list,
 * casting items back on read. The drawing control reads each channel's Text and Transistions and
 * every transition property. Nothing here checks values, so negative or zero lengths reach the
 * drawing as given.
 */
using System;
using System.Collections.Generic;

namespace DortaTor.UI.BusDiagram
{
    public class ChannelCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Returns the index at which the channel was stored, which is the count before the add.
        /// </summary>
        public int  Add(SingleChannel value)
        {
            return base.List.Add(value);
        }

        /// <summary>
        /// Casts the stored object back to SingleChannel; an index outside 0 to Count - 1 throws
        /// from the inner list.
        /// </summary>
        public SingleChannel this[int Index]
        {
            get
            {
                return (SingleChannel)this.List[Index];
            }
            set
            {
                this.List[Index] = value;
            }
        }
    }

    public class SingleChannel
    {
        public enum eChannelMode { Bus, Single }

        private string label = "";
        private eChannelMode chMode = eChannelMode.Bus;
        private TransitionCollection transistions = new TransitionCollection();

        public SingleChannel(string Text, eChannelMode ChannelMode)
        {
            label = Text;
            chMode = ChannelMode;
        }
        /// <summary>
        /// The parameterless constructor lets the designer create channels; it leaves Text empty,
        /// the mode Bus and the transition list empty.
        /// </summary>
        public SingleChannel() { } //Default constructor

        public string Text
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }

        public eChannelMode ChannelMode
        {
            get
            {
                return chMode;
            }
            set
            {
                chMode = value;
            }
        }

        /// <summary>
        /// Content makes the designer serialize the transitions inside this list.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public TransitionCollection Transistions
        {
            get
            {
                return transistions;
            }
            set
            {
                transistions = value;
            }
        }
    }


    // Transition
    public class TransitionCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Returns the index at which the transition was stored.
        /// </summary>
        public int Add(SingleTransition value)
        {
            return base.List.Add(value);
        }

        public SingleTransition this[int Index]
        {
            get
            {
                return (SingleTransition)this.List[Index];
            }
            set
            {
                this.List[Index] = value;
            }
        }

    }

    public class SingleTransition
    {
        /// <summary>
        /// The value chooses how the diagram draws the span: a single steady level, both rails for
        /// a bus, a thick middle line for HiZ, or slanted edges between them.
        /// </summary>
        public enum BusValues { High, Low, HiZ, Bus, BusCross, LowToHigh, HighToLow, BusToLow, BusToHigh};

        /// <summary>
        /// Start and Length are added directly to pixel coordinates by the diagram, so Start 100
        /// draws 100 pixels right of the drawing origin.
        /// </summary>
        private int startTime = 0;
        private int length = 100;
        private BusValues val = BusValues.Bus;
        private string label = "";
        private System.Drawing.Color foreColor = System.Drawing.Color.Black;


        /// <summary>
        /// Defaults are Start 0, Length 100, Bus, no label and black.
        /// </summary>
        public SingleTransition() {} // Default
        public SingleTransition(int Start, int Length, BusValues Value)
        {
            startTime = Start;
            length = Length;
            val = Value;
        }
        public SingleTransition(int Start, int Length, BusValues Value, string Text)
        {
            startTime = Start;
            length = Length;
            val = Value;
            label = Text;
        }

        public SingleTransition(int Start, int Length, BusValues Value, string Text, System.Drawing.Color ForeColor)
        {
            startTime = Start;
            length = Length;
            val = Value;
            label = Text;
            foreColor = ForeColor;
        }

        public int Start
        {
            get
            {
                return startTime;
            }
            set
            {
                startTime = value;
            }
        }

        public int Length
        {
            get
            {
                return length;
            }
            set
            {
                length = value;
            }
        }

        public BusValues Value
        { 
            get
            {
                return val;
            }
            set
            {
                val = value;
            }
        }

         public string Text
        {
            get
            {
                return label;
            }
            set
            {
                label = value;
            }
        }


        public System.Drawing.Color ForeColor
        {
            get
            {
                return foreColor;
            }
            set
            {
                foreColor = value;
            }
        }

    }
}
