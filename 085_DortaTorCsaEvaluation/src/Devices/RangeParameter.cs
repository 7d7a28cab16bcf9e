  using DortaTor.Csa.Evaluation.Devices.Parameters;
  using DortaTor.Csa.Numerics;
  using DortaTor.Csa.Validation;
  using System;
  using static DortaTor.Csa.UI.Widgets;
  
  namespace DortaTor.Csa.Evaluation.Devices
  {
      /// <summary>
      /// RangeParameter class. Encapsulates a parameter that's 
      /// type is an input range.
      /// </summary>
      public class RangeParameter<T> : VirtualParameter<InputRange<T>> where T : IComparable<T>, IEquatable<T>
      {
          /// <summary>
          ///  Initializes a new instance of the RangeParameter class.
          /// </summary>
          /// <param name="name"></param>
          /// <param name="uniqueId"></param>
          /// <param name="range"></param>
          public RangeParameter(string name, string uniqueId, InputRange<T> range) :
              base(name, uniqueId, range, new InputRangeValidator<T>(), RangeInput)
          {
              // These checks run after the base constructor has already received the arguments. A
              // null range therefore throws here only if the base accepted it.
              name.AssertNotNull(nameof(name));
              uniqueId.AssertNotNull(nameof(uniqueId));
              range.AssertNotNull(nameof(range));
          }
      }
  }
