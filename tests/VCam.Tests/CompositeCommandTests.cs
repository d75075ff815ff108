/*
 * Checks that the composite command refuses execution while empty, allows it once registered
 * commands agree, runs each registered command once per Execute, and passes a child's
 * CanExecuteChanged on to its own subscribers.
 */
using System;
using System.Windows.Input;
using VirtualCamera.UICore;
using Xunit;

namespace VCam.Tests
{
    public class CompositeCommandTests
    {
        /// <summary>
        /// Minimal ICommand whose CanExecute answer is set through Enabled and which counts Execute
        /// calls; Raise lets the test fire CanExecuteChanged on demand.
        /// </summary>
        private class CountingCommand : ICommand
        {
            public bool Enabled = true;
            public int Executed;

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return Enabled;
            }

            public void Execute(object parameter)
            {
                Executed++;
            }

            public void Raise()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [Fact]
        public void AsksAndExecutesEveryRegisteredCommand()
        {
            CompositeCommand composite = new CompositeCommand();
            Assert.False(composite.CanExecute(null));

            CountingCommand first = new CountingCommand();
            CountingCommand second = new CountingCommand();
            composite.RegisterCommand(first);
            composite.RegisterCommand(second);
            Assert.True(composite.CanExecute(null));

            composite.Execute(null);
            Assert.Equal(1, first.Executed);
            Assert.Equal(1, second.Executed);

            int changes = 0;
            EventHandler onChanged = (sender, e) => changes++;
            composite.CanExecuteChanged += onChanged;
            // Disabling one child and raising its event should produce exactly one composite
            // notification and make the composite refuse execution.
            second.Enabled = false;
            second.Raise();
            Assert.Equal(1, changes);
            Assert.False(composite.CanExecute(null));
            // Keeps the handler delegate reachable until after the assertions, in case the
            // composite holds its subscribers only weakly.
            GC.KeepAlive(onChanged);
        }
    }
}
