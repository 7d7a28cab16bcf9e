/*
 * Tests the validators that return ValidationResult values. These are a file path validator, a
 * read-write directory check, and an expression validator that evaluates text and can pass the
 * number on to a second validator. Success is compared by reference with the shared
 * ValidationResult.Success instance. The expression validator's ExpressionEvaluated event is
 * collected to show which results were announced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DortaTor.Csa.Extensions;
using DortaTor.Csa.Numerics;
using DortaTor.Csa.Numerics.Evaluator;
using DortaTor.Csa.Validation;
using Xunit;

namespace DortaTor.Csa.Tests
{
    public class PathAndExpressionValidationTests
    {
        [Fact]
        public void FilePathValidatorAcceptsAnExistingFileAndRejectsAMissingOne()
        {
            var file = Path.GetTempFileName();
            try
            {
                var validator = new FilePathValidator(false);

                // ScriptingConfiguration compares the result with ValidationResult.Success by reference.
                Assert.Same(ValidationResult.Success, validator.Validate(file));
                // The path of the real file with a suffix added does not exist, giving an error
                // with FileNotFound.
                var missing = validator.Validate(file + ".missing");
                Assert.True(missing.IsError);
                Assert.Equal(ValidationMessageCode.FileNotFound, missing.MessageCode);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void FilePathValidatorBlankRuleFollowsBlankIsValid()
        {
            var validator = new FilePathValidator(false);
            // With BlankIsValid off, empty text gives ValueRequired, and null is an error as well.
            Assert.Equal(ValidationMessageCode.ValueRequired, validator.Validate(string.Empty).MessageCode);
            Assert.True(validator.Validate(null).IsError);

            // 041's vectors switch the rule when a second file becomes optional.
            validator.BlankIsValid = true;
            // Once BlankIsValid is set, empty text passes as the shared Success instance.
            Assert.Same(ValidationResult.Success, validator.Validate(string.Empty));
        }

        [Fact]
        public void FilePathValidatorExpandsVariablesAndRejectsAFolder()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "csa-path-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                File.WriteAllText(Path.Combine(folder, "board.hex"), ":00000001FF");
                // The variable exists only in this process and is cleared again in finally.
                Environment.SetEnvironmentVariable("CSA_TEST_FOLDER", folder);
                var validator = new FilePathValidator(false);

                // %CSA_TEST_FOLDER% is expanded before the existence check, so the file in the
                // temporary folder is found.
                Assert.True(validator.Validate(Path.Combine("%CSA_TEST_FOLDER%", "board.hex")).IsNone);
                var missing = validator.Validate(Path.Combine("%CSA_TEST_FOLDER%", "other.hex"));
                // The message names the path as it was typed.
                Assert.Contains("%CSA_TEST_FOLDER%", missing.Message);
                // An existing folder is not a file, so it also fails with FileNotFound.
                Assert.Equal(ValidationMessageCode.FileNotFound, validator.Validate(folder).MessageCode);
            }
            finally
            {
                Environment.SetEnvironmentVariable("CSA_TEST_FOLDER", null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ReadWriteDirectoryValidationAcceptsAWritableFolderAndRejectsAMissingOne()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "csa-rw-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                Assert.Same(ValidationResult.Success, folder.ValidateReadWriteDirectory());
                // The check leaves nothing behind in the folder.
                Assert.Empty(Directory.GetFileSystemEntries(folder));
                Assert.True(Path.Combine(folder, "missing").ValidateReadWriteDirectory().IsError);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ExpressionValidatorReportsTheValueOfAGoodExpressionAndRejectsABadOne()
        {
            var validator = new ExpressionValidator(new ExpressionEvaluator());
            var evaluated = new List<decimal>();
            validator.ExpressionEvaluated += (sender, args) => evaluated.Add(args.Data.Value);

            // 2k + 500 = 2000 + 500 = 2500, the only value announced in this test.
            Assert.True(validator.Validate("2k + 500").IsNone);
            // Text that does not parse gives ValueInvalid and raises no event.
            var bad = validator.Validate("2 +");

            Assert.True(bad.IsError);
            Assert.Equal(ValidationMessageCode.ValueInvalid, bad.MessageCode);
            Assert.Equal(new[] { 2500m }, evaluated);
        }

        [Fact]
        public void ExpressionValidatorMapsArithmeticFailuresToConversionErrors()
        {
            var validator = new ExpressionValidator(new ExpressionEvaluator());

            // Division by zero, and 10^30, which is beyond decimal's largest value of about 7.9 ×
            // 10^28, are both reported as ConversionError instead of throwing.
            Assert.Equal(ValidationMessageCode.ConversionError, validator.Validate("1 / 0").MessageCode);
            Assert.Equal(ValidationMessageCode.ConversionError, validator.Validate("10 ^ 30").MessageCode);
        }

        [Fact]
        public void ExpressionValidatorRaisesOnlyForResultsThatPassTheResultValidator()
        {
            // Values above 10 are an error, values above 5 a warning, and anything else is
            // success.
            var resultValidator = new ActionValidator<RationalNumber>(n =>
                n.Value > 10 ? new ValidationResult(ValidationMessageType.Error, ValidationMessageCode.ValueOutOfRange, "too big")
                : n.Value > 5 ? new ValidationResult(ValidationMessageType.Warning, ValidationMessageCode.ValueOutOfRange, "high")
                : ValidationResult.Success);
            var validator = new ExpressionValidator(new ExpressionEvaluator(), resultValidator);
            var evaluated = new List<decimal>();
            validator.ExpressionEvaluated += (sender, args) => evaluated.Add(args.Data.Value);

            // 3 * 4 = 12 fails the result validator, so no event is raised. 6 is only a warning
            // and is still announced, as is 4.
            Assert.Equal(ValidationMessageCode.ValueOutOfRange, validator.Validate("3 * 4").MessageCode);
            Assert.True(validator.Validate("2 * 3").IsWarning);
            Assert.True(validator.Validate("2 * 2").IsNone);

            Assert.Equal(new[] { 6m, 4m }, evaluated);
        }
    }
}
