using System;

namespace MySimon
{
    /// <summary>
    /// Keys map to digits Left=1, Up=2, Right=3, Down=4; the sequence and the player's input are
    /// kept as digit strings and turned back into arrows only when drawn.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            bool playing;

            string simonSaid;
            string playerSaid;
            int simonLength;
            ConsoleKeyInfo key;

            do
            {
                Console.Clear(); //Clear Console
                playing = true; //Flag used to determine when the game is finished
                simonSaid = ""; //Example: Simon says press Left, then Up, then Left again. This would be "121";
                playerSaid = ""; //Same as above, only what the player pressed. Is it the same as Simon's?
                // The first round shows four arrows.
                simonLength = 4; //Length of Simon's string. It grows by one each time the player repeats it correctly.

                //Write Title
                Console.WriteLine("Simon!!".PadLeft(25) + "\n" + "\n" + "Press any key to play");
                Console.ReadKey(true); //Wait for input
                while (playing == true)
                {
                    //If Simon Says hasn't been made, make it.
                    if (simonSaid == "")
                    {
                        simonSaid = buildString(simonLength); //Build string
                        Console.Clear();//clear console

                        drawString("Repeat this:" + "\n\n" + simonSaid + "\n\n" + "Press Enter to repeat it."); //Draw Simon's string

                        //Wait for Enter press
                        do
                        {
                            key = Console.ReadKey(true);
                        } while (key.Key != ConsoleKey.Enter);

                        Console.Clear(); //Clear Console
                    }

                    //Wait
                    key = Console.ReadKey(true);

                    //If key is arrow key, add value onto playerSaid
                    if (key.Key == ConsoleKey.LeftArrow)
                    {
                        playerSaid = playerSaid + "1";
                    }
                    else if (key.Key == ConsoleKey.UpArrow)
                    {
                        playerSaid = playerSaid + "2";
                    }
                    else if (key.Key == ConsoleKey.RightArrow)
                    {
                        playerSaid = playerSaid + "3";
                    }
                    else if (key.Key == ConsoleKey.DownArrow)
                    {
                        playerSaid = playerSaid + "4";
                    }
                    else if (key.Key == ConsoleKey.Escape)
                    {
                        //Escape -> quit
                        playing = false;
                    }

                    //Now that player has entered value, check if any mistakes have been made
                    if (playerSaid != "" && playerSaid.Length <= simonSaid.Length && simonSaid.Substring(0, playerSaid.Length) != playerSaid) //If player is wrong, end game
                    {
                        playing = false;
                    }
                    else if (playerSaid.Length == simonSaid.Length && simonSaid == playerSaid)
                    {
                        simonLength = simonLength + 1;
                        simonSaid = playerSaid = "";
                    }

                    //After everything has been compared, draw output
                    Console.Clear();
                    drawString(playerSaid);
                }

                //Player has lost, show something
                Console.WriteLine("You lost! (or pressed escape)" + "\n\n" + "Would you like to play again? Press enter to play again, or escape to quit.");
                key = Console.ReadKey(true);
                // Only Enter or Escape leaves this wait; the outer loop replays on Enter, so
                // Escape quits.
                while (key.Key != ConsoleKey.Enter && key.Key != ConsoleKey.Escape)
                {
                    key = Console.ReadKey(true);
                }

            } while (key.Key == ConsoleKey.Enter);//Enter = play again
        }

        /// <summary>
        /// Build a random string of length {len}
        /// </summary>
        /// <param name="len">Length of string</param>
        static String buildString(int len)
        {
            String retVal = "";
            // A new Random is made on each call; it is used only once per round, so the calls are
            // separated by player input.
            Random _rndm = new Random();

            for (int i = 0; i < len; i++)
            {
                // Next(1, 5) has an exclusive upper bound, so each digit is 1 to 4, one per arrow.
                retVal = retVal + _rndm.Next(1, 5);
            }

            return retVal;
        }
        /// <summary>
        /// Replace the numbers with arrow keys
        /// </summary>
        static void drawString(String text)
        {
            // Runs on any digit string, so the same method draws both Simon's sequence and the
            // player's input.
            Console.WriteLine(text.Replace("1", "←").Replace("2", "↑").Replace("3", "→").Replace("4", "↓"));
        }
    }
}
