using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace MySimon.Tests
{
    /// <summary>
    /// Plays the built game the way a player does: under a pseudo-terminal from util-linux's script,
    /// pressing keys and reading what it prints. Every wait has a time-out, so a hang fails.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// A terminal sends a carriage return for Enter.
        /// </summary>
        const string Left = "\x1b[D", Up = "\x1b[A", Right = "\x1b[C", Down = "\x1b[B", Escape = "\x1b", Enter = "\r";

        [Fact]
        public void CorrectRepetitionStartsALongerRound()
        {
            using var game = new Game();
            game.Send("x"); //Any key starts a game
            string simonSaid = game.SimonSaid();
            Assert.Equal(4, simonSaid.Length);

            game.Send("x");
            Assert.Equal("\r\n", game.WaitFor("")); //Nothing is printed: only Enter hides the sequence
            game.Send(Enter, "x"); //x is not an arrow: ignored
            // SimonSaid returns only the four arrows, so anything else here is ↓.
            string[] keys = simonSaid.Select(a => a == '←' ? Left : a == '↑' ? Up : a == '→' ? Right : Down).ToArray();
            game.Send(keys[..3]);
            game.WaitFor(simonSaid[..3]); //Each press redraws what the player has typed so far
            game.Send(keys[3]);
            Assert.Equal(5, game.SimonSaid().Length);
        }

        [Fact]
        public void WrongArrowOrEscapeLosesThenEnterPlaysAgainAndEscapeQuits()
        {
            using var game = new Game();
            game.Send("x");
            // Always differs from Simon's first arrow.
            game.Send(Enter, game.SimonSaid()[0] == '←' ? Up : Left); //Wrong arrow
            game.WaitFor("You lost! (or pressed escape)");

            game.Send("x", Enter); //x is neither Enter nor Escape: ignored
            Assert.DoesNotContain("Repeat this:", game.WaitFor("Simon!!"));

            game.Send("x");
            game.SimonSaid();
            game.Send(Enter, Escape); //Escape during play
            game.WaitFor("You lost! (or pressed escape)");
            game.Send(Escape); //Escape there quits
            // Same 20 second limit as WaitFor.
            Assert.True(game.Process.WaitForExit(20000), "The game did not end");
            Assert.Equal(0, game.Process.ExitCode);
        }

        class Game : IDisposable
        {
            public readonly Process Process;
            readonly StringBuilder output = new StringBuilder();
            int seen; //How much of the output the test has read

            public Game()
            {
                var start = new ProcessStartInfo("script", "-qefc \"dotnet MySimon.dll\" /dev/null")
                {
                    WorkingDirectory = AppContext.BaseDirectory,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                };
                start.Environment["TERM"] = "xterm";
                Process = Process.Start(start);
                // Reads one char at a time, so prompts without a line break are seen at once. A
                // background thread does not keep the test host alive.
                new Thread(() =>
                {
                    int c;
                    while ((c = Process.StandardOutput.Read()) >= 0) lock (output) output.Append((char)c);
                }) { IsBackground = true }.Start();
                WaitFor("Press any key to play");
            }

            /// <summary>
            /// Press keys one at a time, with a pause so that Escape alone is read as Escape.
            /// </summary>
            public void Send(params string[] keys)
            {
                foreach (string key in keys)
                {
                    Process.StandardInput.Write(key);
                    Process.StandardInput.Flush();
                    Thread.Sleep(200);
                }
            }

            /// <summary>
            /// Wait for {text} after what was read so far; return what follows it.
            /// </summary>
            public string WaitFor(string text)
            {
                DateTime deadline = DateTime.Now.AddSeconds(20);
                while (true)
                {
                    lock (output)
                    {
                        // Searching only after seen means an earlier copy of the same text, such
                        // as the first "You lost!", never matches again.
                        int at = output.ToString().IndexOf(text, seen, StringComparison.Ordinal);
                        if (at >= 0)
                        {
                            seen = at + text.Length;
                            return output.ToString(seen, output.Length - seen);
                        }
                        Assert.True(DateTime.Now < deadline, "No \"" + text + "\" in:\n" + output);
                    }
                    Thread.Sleep(50);
                }
            }

            /// <summary>
            /// Wait for Simon's next sequence and return its arrows.
            /// </summary>
            public string SimonSaid()
            {
                // Only arrows printed between the last text read and the prompt are counted, so
                // arrows already read are left out.
                int from = seen;
                WaitFor("Press Enter to repeat it.");
                lock (output) return string.Concat(output.ToString(from, seen - from).Where(c => "←↑→↓".Contains(c)));
            }

            public void Dispose()
            {
                // Kills the whole tree, so the dotnet child of script dies too.
                if (!Process.HasExited) Process.Kill(true);
            }
        }
    }
}
