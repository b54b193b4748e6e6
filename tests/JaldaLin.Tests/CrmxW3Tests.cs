using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JaldaLin.Keypad;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JaldaLin.Tests
{
    public class CrmxW3Tests
    {
        // the keypad's buttons read their font sizes from the preferences
        public CrmxW3Tests()
        {
            if (SelmerelContainer.Current == null)
                SelmerelContainer.Setup2(new ServiceCollection().AddSingleton<IPrefService, PrefServiceImplementation>().BuildServiceProvider());
        }

        private class RecordingExecutor : ICommandExecutor
        {
            public List<int> Fixtures = new List<int>();
            public int Runtime;
            public void ExecuteSelect(List<KeypadLight> selection) => Fixtures = selection.Select(l => l.FixtureNumber).ToList();
            public void ExecuteClear() { }
            public void ExecuteStore(List<KeypadLight> selection, string name) { }
            public Task ExecuteLoad(string name) => null;
            public void ExecuteRuntime(List<KeypadLight> selection, int runtimeValue)
            {
                ExecuteSelect(selection);
                Runtime = runtimeValue;
            }
        }

        private static Input Type(params Token[] tokens)
        {
            var input = new Input();
            foreach (var token in tokens)
                KeypadInput.HandleInput(input, token, null);
            return input;
        }

        [Fact]
        public async Task Keypad_RangeWithRuntimeReachesTheLightsOfThoseFixtures()
        {
            KeypadData.Lights = Enumerable.Range(1, 9)
                .Select(n => new KeypadLight { SelmerelLightUuid = 100 + n, FixtureNumber = n, State = State.SET, SetAddr = new int[0] }).ToList();
            var input = Type(Token.D2, Token.Thru, Token.D4, Token.Plus, Token.D9, Token.Runtime, Token.D3, Token.D0);
            Assert.Equal("2 THRU 4 + 9 RUNTIME 30", input.Show());

            var executor = new RecordingExecutor();
            await CommandExecutorHelper.Execute(executor, InputCompiler.Compile(input));
            Assert.Equal(new[] { 2, 3, 4, 9 }, executor.Fixtures);
            Assert.Equal(30, executor.Runtime);
        }

        [Fact]
        public void Keypad_OnlyTokensThatContinueTheCommandAreEnabled()
        {
            var pad = new Keypad<KeypadButton>();
            KeypadInput.Validate(pad, Type(Token.D1, Token.Thru));
            Assert.False(pad.Tokens[Token.Exec].IsEnabled);
            Assert.True(pad.Tokens[Token.D5].IsEnabled);
        }
    }
}
