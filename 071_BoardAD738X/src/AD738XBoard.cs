using DortaTor.Csa.Classes;
using DortaTor.Csa.Evaluation.Boards;
using DortaTor.Csa.Evaluation.Chips;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using DortaTor.Csa.UI;
using DortaTor.Csa.Validation;
using System.Collections.Generic;

namespace Board.AD738X
{
    /// <summary>
    /// This class represents our AD738X Evaluation Board
    /// </summary>
    /// <seealso cref="DortaTor.Csa.Evaluation.Boards.BoardBase" />
    /// <remarks>
    /// A board class can inherit from <see cref="BoardBase"/> (for simple cases),
    /// or for customized applications needing to handle multiple interfaces,
    /// can inherit from <see cref="MultipleInterfaceBoardBase"/>
    /// </remarks>
    /// <seealso cref="DortaTor.Csa.Evaluation.Boards.BoardBase" />
    public class AD738XBoard : BoardBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AD738XBoard"/> class.
        /// </summary>
        /// <param name="chipFactory">The chip factory.</param>
        public AD738XBoard(IChipFactory chipFactory) : base(chipFactory)
        {
        }

        protected override void ApplyChipOverrides()
        {
            // Add our virtual parameter.
            VirtualParameter<int> boardNameParam = new VirtualParameter<int>("BoardName", "board_name", 0, BoardNameValidator, Widgets.ComboBox);
            InternalParameters.Add(boardNameParam);

            // Stays 0 (the first variant) when the name length matches no branch or a substring is
            // not a number, since TryParse writes 0 on failure.
            int boardIndex = 0;
            int boardInfoNameLength = Info.Name.Length;
            // Names shorter than 6 characters make Substring throw, so at least 6 characters are
            // assumed.
            if (boardInfoNameLength < 19)
            {
                // The sixth character is the variant digit, e.g. "AD7386" gives 6.
                int.TryParse(Info.Name.Substring(5, 1), out boardIndex);
            }
            else if (boardInfoNameLength == 19)
            {
                int.TryParse(Info.Name.Substring(5, 1), out boardIndex);
                // A 19-character name is taken as a -4 variant, so "AD7386-4" style names map to
                // 46.
                boardIndex += 40;
            }
            else if (boardInfoNameLength == 21)
            {
                // The seventh and eighth characters hold two digits, e.g. "80" for ADAQ4380-4.
                int.TryParse(Info.Name.Substring(6, 2), out boardIndex);
                boardIndex += 400;
            }
            boardNameParam.Data = boardIndex;

            // Refreshing after Data is set lets bound items see the chosen variant.
            InternalParameterBindings.RefreshBindings();
        }


        /// <summary>
        /// Values are the index the name parsing produces: single-digit variant, plus 40 for the
        /// 19-character names, or two digits plus 400 for 21-character names, e.g. "ADAQ4380-4"
        /// gives 80 + 400 = 480.
        /// </summary>
        private static IValidator<int> BoardNameValidator = new VirtualEnumerationValidator<int>(new List<EnumerationElement<int>>()
                {
                    new EnumerationElement<int>("AD7380",      0),
                    new EnumerationElement<int>("AD7381",      1),
                    new EnumerationElement<int>("AD7383",      3),
                    new EnumerationElement<int>("AD7384",      4),
                    new EnumerationElement<int>("AD7386",      6),
                    new EnumerationElement<int>("AD7388",      8),
                    new EnumerationElement<int>("AD7380-4",   40),
                    new EnumerationElement<int>("AD7381-4",   41),
                    new EnumerationElement<int>("AD7383-4",   43),
                    new EnumerationElement<int>("AD7386-4",   46),
                    new EnumerationElement<int>("AD7389-4",   49),
                    new EnumerationElement<int>("ADAQ4380-4",480),
                    new EnumerationElement<int>("ADAQ4381-4",481),
                    new EnumerationElement<int>("ADAQ4370-4",470),
                });
        
    }
}
