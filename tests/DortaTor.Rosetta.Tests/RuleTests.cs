/*
 * Checks single rules of the code writers against one recorded session, or in one fact against a
 * hand-built entry. The rules covered are the C error-handling macro, when a byte buffer becomes
 * text, how getter results are read back, and refusals of unsupported settings or unknown calls.
 * Each writer is set up through properties, and the generated module is inspected as a string.
 */
namespace DortaTor.Rosetta.Tests
{
    using System;
    using System.Net;
    using DortaTor.EvalClient;
    using DortaTor.Peitho;
    using DortaTor.Rosetta.Core;
    using DortaTor.Rosetta.GetterDiscriminators;
    using DortaTor.Rosetta.Grafoi;
    using DortaTor.Rosetta.StandAloneDiscriminators;
    using DortaTor.Rosetta.StringDiscriminators;
    using Xunit;
    using static RecordedSession;

    public class RuleTests
    {
        /// <summary>
        /// xUnit makes a new class instance per fact, so each fact records its own session.
        /// Variable suffixes in the expected code follow the call's position in the log: id_0 for
        /// platform_identify at 0, error_3 for errors_get at 3 and label_4 for spi_write at 4.
        /// </summary>
        private readonly CodeTask task = new CodeTask("session", Record());

        [Fact]
        public void CErrorHandlingMacroMustStayOnePreprocessorDefinition()
        {
            var grafeas = new CGrafeas();

            // The setter rejects anything that is not a single definition body. That covers a
            // preprocessor directive, and a body broken over lines without a backslash
            // continuation.
            Assert.Throws<ArgumentException>(() => grafeas.CustomErrorHandling = "#undef X");
            Assert.Throws<ArgumentException>(() => grafeas.CustomErrorHandling = "{\n return errorCode; }");
            // Accepted because its line break follows a backslash, so the text stays one macro. It
            // appears verbatim after the #define.
            grafeas.CustomErrorHandling = "{ \\\n  return errorCode; }";
            grafeas.ClientSideMethodNameProvider = ClientNames();
            grafeas.ServerSideMethodNameProvider = ServerNames();

            Assert.Contains("#define AUTOGENERATOR_ERROR_HANDLER(errorCode) { \\\n  return errorCode; }", grafeas.BuildModule(task).CodeBuilder.ToString());
        }

        [Fact]
        public void TextBuffersAreWrittenAsTextOnlyWhenTheDiscriminatorSaysSo()
        {
            // The recorded buffer is eight bytes: the four text characters and four zeros. A
            // discriminator built with 8 treats it as text; one built with 9 does not, and the
            // buffer falls back to a byte array.
            var text = new PythonGrafeas { StringDiscriminator = new LengthBasedStringDiscriminator(8, 8) }.BuildModule(task).CodeBuilder.ToString();
            var bytes = new PythonGrafeas { StringDiscriminator = new LengthBasedStringDiscriminator(9, 9) }.BuildModule(task).CodeBuilder.ToString();

            InOrder(text, "label_4 = build_str_buff(8, \"adc0\")", "adcDevice_0.Spi.spi_write(label_4)");
            InOrder(bytes, "label_4 = Array[Byte]([ Byte(97), Byte(100), Byte(99), Byte(48), Byte(0)", "adcDevice_0.Spi.spi_write(label_4)");
        }

        [Fact]
        public void TextBuffersKeepTheirWholeLengthInCAndMatlab()
        {
            var c = new CGrafeas { ClientSideMethodNameProvider = ClientNames(), ServerSideMethodNameProvider = ServerNames(), StringDiscriminator = new LengthBasedStringDiscriminator(8, 8) };
            var matlab = new MatlabGrafeas { StringDiscriminator = new LengthBasedStringDiscriminator(8, 8) };

            // C keeps all eight characters including the zeros. MATLAB passes the length 8 to
            // build_str_buff with only the text.
            Assert.Contains("{ 'a', 'd', 'c', '0', '\\0', '\\0', '\\0', '\\0' }", c.BuildModule(task).CodeBuilder.ToString());
            Assert.Contains("build_str_buff(8, {'adc0'})", matlab.BuildModule(task).CodeBuilder.ToString());
        }

        [Fact]
        public void MatlabRefusesStandAloneModules()
        {
            // The setter throws, not the build, so the refusal comes when the writer is
            // configured.
            Assert.Throws<NotSupportedException>(() => new MatlabGrafeas().StandAloneDiscriminator = new NumberOfFieldsStandAloneDiscriminator(4));
        }

        [Fact]
        public void ACallTheClientDoesNotKnowStopsTheWriter()
        {
            var device = new AdcDevice(new ExecutionContext(new IPEndPoint(IPAddress.None, 0)));
            // Id 99 matches no method of the Common feature set, so the writer cannot name the
            // call.
            var unknown = new CodeTask("session", new[] { new LogEntry(device.Common, 99) });

            // Assert.Throws needs the exact type, so the writer throws a plain Exception here and
            // not a subclass.
            var ex = Assert.Throws<Exception>(() => new PythonGrafeas().BuildModule(unknown));
            Assert.Contains("Failed to identify client method from interface type Common", ex.Message);
        }

        [Fact]
        public void GetterReadbackIsPrintedInCAndPythonAndCommentedInMatlab()
        {
            // With Print, C and Python emit code that prints every field of the struct after the
            // call. With Comment, MATLAB only adds a comment line.
            var c = new CGrafeas { ClientSideMethodNameProvider = ClientNames(), ServerSideMethodNameProvider = ServerNames(), GetterDiscriminator = new ExplicitGetterDiscriminator(), GetterReadbackMode = GetterReadbackMode.Print };
            var python = new PythonGrafeas { GetterDiscriminator = new ExplicitGetterDiscriminator(), GetterReadbackMode = GetterReadbackMode.Print };
            var matlab = new MatlabGrafeas { GetterDiscriminator = new ExplicitGetterDiscriminator(), GetterReadbackMode = GetterReadbackMode.Comment };

            InOrder(c.BuildModule(task).CodeBuilder.ToString(), "error_code = raldaren_errors_get(adcDevice_0, &error_3);",
                "printf(\"raldaren_errors_get parameter 'error' read back as '{\\n\\t\\terrSource: %ld", "errFunc: %s", "error_3.errSource, error_3.errCode, error_3.errLine, error_3.errFunc");
            InOrder(python.BuildModule(task).CodeBuilder.ToString(), "adcDevice_0.Common.errors_get(error_3)",
                "print(\"errors_get parameter 'error' read back as '(\"", "\"errFunc: \" + error_3.errFunc + \", \"");
            InOrder(matlab.BuildModule(task).CodeBuilder.ToString(), "adcDevice_0.Common.errors_get(error_3);", "% 'error_3' read back as ");
        }
    }
}
