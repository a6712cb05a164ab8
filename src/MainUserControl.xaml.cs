/*
 * Runs a small text adventure inside a WPF user control: the player types commands into textBox1,
 * and the control keeps the rooms, the objects and the current room as its state and draws both
 * the room description and a scrolling transcript itself in OnRender. Pressing Enter sends the
 * line through input_command, which turns the first two words into a verb index and a NounType.
 * do_command then calls one verb_ method and ends by rebuilding the room text with show_room,
 * which is also where resident enemies attack. Objects live in numbered rooms, with room 0 meaning
 * removed from play and room 16 meaning carried, and most puzzles test and change those numbers.
 * die and win both lead to adventure_over, which hides the text box to stop input, while verb_save
 * and verb_load write and read the changeable state as plain text lines.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;


namespace Misadventure
{
    public partial class MainUserControl : UserControl
    {
        /// <summary>
        /// Header text naming the current room, its visible objects and its exits; show_room
        /// rebuilds it after every dispatched command and LOOK echoes it again.
        /// </summary>
        private string szRoomDescription;
        /// <summary>
        /// Running transcript of prompts, replies and messages; the verbs append to it,
        /// trim_action_text cuts old lines off the front, and DrawContents paints it above the
        /// input box.
        /// </summary>
        private string szActionDescription;
        /// <summary>
        /// Rooms indexed 1 to 15; entry 0 is a blank placeholder, so an exit value of 0 can mean
        /// "no passage" and room numbers can be used directly as indexes.
        /// </summary>
        private place[] p;
        /// <summary>
        /// Objects indexed 1 to 14, with entry 0 as a placeholder that MapNounToObject also returns
        /// for nouns with no object; each object's room field is its whole state: 0 removed, 16
        /// carried, otherwise the room it lies in.
        /// </summary>
        private adventure_object[] ob;
        /// <summary>
        /// Index into p of the room the player is in; it starts at 1 and is changed by move_dir,
        /// the panel and the XYQ word.
        /// </summary>
        private int cp;
        /// <summary>
        /// Raw words as typed, kept after parsing so replies can quote the player's own spelling
        /// rather than the truncated upper-case form used for lookup.
        /// </summary>
        private string verb_str;
        private string noun_str;

        /// <summary>
        /// Drives the enemy attack rolls and the sword's hit chance.
        /// </summary>
        public Random rnd = new Random();

        public MainUserControl()
        {
            InitializeComponent();

            // Must run before show_room, which reads p, ob and cp.
            initialize_game();
            show_room();

            // Initial message
            szActionDescription = @"The scientists of your time have developed a time machine, with which to
travel any place on Earth, at any time.  However, they have not perfected a way
to get you back, unless you are above ground.  They have you aimed for a small
underground cavern, and have armed you with a light source.  Your mission is to
find as much medieval material as possible (they have the time machine set for
1223 A.D.), and probably bring back your own treasure as well.  To move about, use the directions NORTH, SOUTH, EAST, and WEST (N, S, E, and
W will suffice) and/or GO.  To pick up something, say GET, TAKE, or .; to put
it down say DROP, PUT, or P.
  The transporting time machine is ready, you enter, and disappear!
";
            // Real message
            szActionDescription = @"Congratulations!  Out of all the sentient beings in the known universe,
YOU, and you alone, have been chosen to volunteer as the first EVER live
citizen test subject for Superhyperultramaximegacorp's XJZ-7 Mark XXVI
time machine!!  Oh, I know what you're probably thinking: 'Gosh, how can I
make myself worthy of such an honor!?'  Well, you ALREADY HAVE, citizen!
What a brave, braaave soul you are, for being chosen to cast all concern for
your health, you life, your family aside so that others might enjoy the
thrill and potential capital returns of time travel.
   Now you will have to realize that although the time-portation system
IS bi-directional, we won't be able to retrieve you if you're below ground.
But doooon't worry.  We've picked a nice, safe above-ground target zone for
you in a reasonably calm time and place in history.  We'll even give you a
flashlight just in case you ... er, to show the natives.  Just bring us back a
few valuable relics from the time period you wind up in -- er, that we send
you too -- and everybody will be just as pleased as can be.
   Oh, and pay no heed to those rumors that the first 25 XJZ-7's were dismal,
gory failures....
";
            // Focus goes to the input box so the player can type at once without clicking.
            textBox1.Focus();
        }
#region throw-away drawing
        /// <summary>
        /// The game text is drawn here rather than held in controls, so every state change has to
        /// be followed by InvalidateVisual before it shows on screen.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            DrawContents(drawingContext);
        }
        void trim_action_text()
        {
            // Drops whole lines from the front until the transcript is at most 2048 characters, so
            // the oldest output goes first; e.g. a 2100-character transcript whose first line is
            // 80 characters long loses just that line and ends at 2020.
            while (szActionDescription.Length > 2048)
            {
                int pos = szActionDescription.IndexOf('\n');
                // With no newline left, a single overlong line is kept whole rather than cut
                // mid-line, and the loop ends.
                if (pos == -1)
                {
                    return;
                }
                szActionDescription = szActionDescription.Substring(pos + 1);
            }
        }


#endregion
        // The code converted from the BASIC source
        void initialize_game()
        {
            // Each row is a name, then the north, south, east and west destination room numbers, 0
            // meaning no passage; e.g. room 1 leads north to 2, south to 3 and east to 4. Exits
            // are not all two-way (room 12 leads only west to 11), and room 14's south exit starts
            // at 0 until verb_oil opens it.
            p = new place[] {
               new place("", 0,  0,  0,  0),
               new place("You are in a damp, dusty 3-way intersection", 2,  3,  4,  0),
               new place("You are in what used to be a priest's temple", 0,  1,  5,  0),
               new place("You have entered the complex's dungeon", 1,  6,  0,  0),
               new place("This is the armory area",0,  8,  5,  1),
               new place("You're in the \"small room\"",0,  4, 10,  2),
               new place("This is the \"room of webs\"",0,  0,  7,  3),
               new place("This room is called \"magic central.\"\nWritten randomly about it are the letters \"X\", \"Q\", and \"Y\"",8,  6,  0,  0),
               new place("You have entered the complex's *treasury*",9,  7,  0,  4),
               new place("This is the \"room of technology\"",10,  8,  0,  0),
               new place("You have entered the hall of the mountain queen",11,  9,  0,  5),
               new place("You are in the room of concealment",0, 10,  0,  0),
               new place("You have entered a secret magical passage",0,  0,  0, 11),
               new place("You're in the \"large room\"",0, 14,  0,  0),
               new place("You're at the foot of a rusty iron door",0,  0, 13,  0),
               new place("You're at the foot of a large wooden ladder",14,  0,  0,  0),
            };

            // Each row is room text, inventory name and starting room; rows with an empty
            // inventory name are creatures or fixtures that verb_take refuses by noun. The dead
            // giant starts in room 0 and is placed by verb_fire when the live giant dies.
            ob = new adventure_object[] {
               new adventure_object("", "", 0),
               new adventure_object("There is a worn-down sword here.", "Worn-down sword", 3),
               new adventure_object("There is a snake-bite kit here.", "Snake-bite kit", 6),
               new adventure_object("A huge spider guards the snake-bite kit!", "", 6),
               new adventure_object("There is a can of 3-In-One oil here.", "Can of 3-in-1 oil", 7),
               new adventure_object("There is a threatening little dwarf in the room with you!", "", 5),
               new adventure_object("There is some insect repellent spray here.", "Insect spray", 5),
               new adventure_object("A huge snake bars passage north!", "", 10),
               new adventure_object("There is a suit of shiny armor here.", "Armor you're wearing", 4),
               new adventure_object("There is a large treasure chest here!", "Treasure chest", 8),
               new adventure_object("There is a phaser lying on the ground.", "Star-Trek phaser", 9),
               new adventure_object("There is a panel on the east wall.", "", 11),
               new adventure_object("There is a giant attacking you!", "", 13),
               new adventure_object("There is a dead giant on the floor.", "", 0),
               new adventure_object("A rusty door here blocks passage south.", "", 14),
            };
            // Play begins in the three-way intersection.
            cp = 1;
        }

        void show_room()
        {
            // Order matches the exit array of place: north, south, east, west.
            string[] exit_name = { "North", "South", "East", "West" };
            szRoomDescription = p[cp].name + ".\n";
            // Starts at 1 to skip the placeholder object; objects in room 0 or 16 never match a
            // real room index, so removed and carried items are not listed.
            for (int i = 1; i < ob.Length; i++)
            {
                if (ob[i].room == cp)
                {
                    szRoomDescription += ob[i].descriptionInRoom + "\n";
                }
            }
            // Flag so the "Passages lead:" heading is written once before the first existing exit,
            // and not at all in a room without exits.
            bool first_exit = false;
            for (int i = 0; i <= 3; i++)
            {
                if (p[cp].exit[i] != 0)
                {
                    if (first_exit == false)
                    {
                        szRoomDescription += "Passages lead:";
                        first_exit = true;
                    }
                    szRoomDescription += " " + exit_name[i];
                }
            }

            // Because show_room runs after every dispatched command, a dwarf or giant in the room
            // swings again each turn until it is removed; the dwarf is checked first, so only one
            // of them attacks even if both shared a room.
            if (ob[5].room == cp)
            {
                attack_player("dwarf");
            }
            else if (ob[12].room == cp)
            {
                attack_player("giant");
            }
        }


        void attack_player(string attacker)
        {
            szActionDescription += "The " + attacker + " takes a swing at you!\n";

            // Random.Next's upper bound is exclusive. Without the armor carried the roll is 1 or
            // 2, a 50% chance of death. With the armor (object 8 in room 16) the roll is 1 to 3,
            // so the third outcome lets the armor turn the blow and the death chance drops to one
            // in three.
            int roll = rnd.Next(1, (ob[8].room == 16 ? 4 : 3));
            switch (roll)
            {
                case 1: szActionDescription += "The blow missed you completely!\n"; break;
                case 2: szActionDescription += "The blow got you!!\n"; die(); break;
                case 3: szActionDescription += "The blow bounces harmlessly off your armor.\n"; break;
            }
        }

        /// <summary>
        /// Draws three texts in 12-point Verdana: the transcript anchored above the input box, the
        /// room header in a white band across the top with a rule under it, and the prompt at the
        /// input box's top edge.
        /// </summary>
        void DrawContents(DrawingContext dc)
        {
            // Position of the input box in this control's coordinates; the transcript is anchored
            // to its top edge.
            Point ptZero = textBox1.TranslatePoint(new Point(0, 0), this);
            FormattedText ft = new FormattedText(
                szActionDescription,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, new Typeface("Verdana"), 12, System.Windows.Media.Brushes.Black);

            // Bottom-aligned: the text's last line sits 5 units above the input box, so new lines
            // push older ones upward and, once the text is taller than the space, off the top.
            dc.DrawText(ft, new Point(5, ptZero.Y - ft.Height - 5));

            ft = new FormattedText(
                szRoomDescription,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, new Typeface("Verdana"), 12, System.Windows.Media.Brushes.Black);

            // Painted after the transcript, so the white band and the room text drawn over it
            // cover any transcript lines that have scrolled up into the header area; reordering
            // these calls would let those lines show through.
            dc.DrawRectangle(System.Windows.Media.Brushes.White, null, new Rect(0, 0, 2000, ft.Height + 12));

            dc.DrawText(ft, new Point(5, 5));

            dc.DrawLine(new Pen(System.Windows.Media.Brushes.Black, 1), new Point(0, ft.Height + 10), new Point(2000, ft.Height + 10));

            // The box is hidden after adventure_over, and the prompt is then left out too.
            if (textBox1.Visibility == Visibility.Visible)
            {
                ft = new FormattedText(
                    "  ------> What now? ",
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, new Typeface("Verdana"), 12, System.Windows.Media.Brushes.Black);
                dc.DrawText(ft, new Point(5, ptZero.Y + 4));
            }

        }
        /// <summary>
        /// Only Enter acts; other keys are left to the text box as normal editing.
        /// </summary>
        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                string szInput = textBox1.Text;
                int verb;
                NounType noun;
                // do_command runs only for a fully recognised command, so an unknown word costs no
                // turn and triggers no enemy attack, though the echoed prompt and the error text
                // still appear.
                if (input_command(szInput, out verb, out noun))
                {
                    do_command(verb, noun);
                }
                textBox1.Text = String.Empty;
                // Trimming after the command keeps the whole new reply and drops only old lines;
                // the redraw request is what makes OnRender show the new state.
                trim_action_text();
                this.InvalidateVisual();
            }

        }
        /// <summary>
        /// Splits a line into a verb word and the rest, truncates both to 6 characters, upper-cases
        /// them and looks each up by position in its table. The verb index is what do_command
        /// switches on and the noun index is cast to NounType, so both tables must stay in the same
        /// order as those cases and the enum. For example "take Treasure" gives verb "TAKE" = 7 and
        /// noun "TREASU" = 14 = NounType.TREASU. Returns false, with a message already appended,
        /// when either word is unknown; a missing noun is allowed and leaves NounType.none.
        /// </summary>
        bool input_command(string szCommand, out int verb, out NounType noun)
        {
            // Non-canonical strings default to empty string to ensure lookup numbers from canonical table are correct.
            string[] verb_name =  { "",
                                    "N", "S", "E", "W",
                                    ".", "GET", "TAKE", "PUT", "DROP", "I", "INVENT", "L", "LOOK", "GO",
                                    "XQY", "SPRAY", "SWING", "FIRE", "SHOOT", "OIL", "KILL", "PANEL", "CLIMB", "PRESS", "PUSH", "TOUCH",
                                    "XYQ", "SAY", "P", "HELP"
            };
            // Index i here must equal the value of the NounType member of the same spelling, and
            // NounType.last must equal this table's length, because the lookup loop below stops at
            // last and indexes this array with the enum value.
            string[] noun_name = { "", 
                                   "NORTH", "SOUTH", "EAST", "WEST", "SWORD", "KIT", "SPIDER", "CAN", "OIL", "DWARF", "SPRAY", 
                                   "SNAKE", "ARMOR", "TREASU", "CHEST", "PHASER", "PANEL", "GIANT", "DOOR", "LADDER",
                                   "XQY", "XYQ"
            };
            verb = 0;
            noun = NounType.none;
            verb_str = String.Empty;
            noun_str = String.Empty;
            // The command is echoed with the same prompt text DrawContents shows, before any
            // reply, so each reply follows its command in the transcript.
            szActionDescription += "  ------> What now? " + szCommand + "\n";

            int seperator = 0;
            // The verb runs to the first space or the end of the line; leading spaces give an
            // empty verb, which matches no table entry.
            while (seperator < szCommand.Length && szCommand[seperator] != ' ')
            {
                seperator++;
            }
            verb_str = szCommand.Substring(0, seperator);
            // A noun is read only when the verb is under 30 characters; a longer first word leaves
            // the noun empty, so e.g. a 30-letter word starting with INVENT still runs inventory.
            if (seperator < 30)
            {
                int skipTo = seperator;
                // Skips a run of spaces; everything after it, including further words and trailing
                // spaces, becomes the noun text.
                while (skipTo < szCommand.Length && szCommand[skipTo] == ' ')
                {
                    skipTo++;
                }
                if (skipTo < szCommand.Length)
                {
                    noun_str = szCommand.Substring(skipTo);
                }
            }

            // validate the user's entry

            // Convert verb to internal representation
            string user_verb = verb_str;
            // Only the first six letters count, so "INVENTORY" matches "INVENT" and "treasure"
            // matches "TREASU".
            if (user_verb.Length > 6)
            {
                user_verb = user_verb.Substring(0, 6);
            }
            user_verb = user_verb.ToUpper();
            int i;
            // Starts at 1 so the blank entry 0 never matches, not even an empty verb; on no match
            // i ends at verb_name.Length.
            for (i = 1; i < verb_name.Length && user_verb != verb_name[i]; i++)
            {
            }
            if (i < verb_name.Length)
            {
                verb = i;
            }
            else
            {
                szActionDescription += "I don't know how to \"" + verb_str + "\" something.\n";
                return false;
            }

            // Verb-only commands succeed here; each verb decides for itself whether a missing noun
            // is an error, usually through verb_what.
            if (noun_str == String.Empty)
            {
                // Verb only.
                return true;
            }

            // Convert noun to internal representation
            string user_noun = noun_str;
            if (user_noun.Length > 6)
            {
                user_noun = user_noun.Substring(0, 6);
            }
            user_noun = user_noun.ToUpper();
            NounType no = NounType.none;
            // Enum arithmetic: one step from none puts the search at NORT, the first real noun.
            no++;
            for (; no < NounType.last && user_noun != noun_name[(int)no]; no++)
            { 
            }
            if (no < NounType.last)
            {
                noun = no;
            }
            else
            {
                szActionDescription += "I don't know what \"" + noun_str + "\" is.\n";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps each verb index from input_command's table to its handler; several spellings share
        /// a case, e.g. 5, 6 and 7 are ".", GET and TAKE. An index with no case does nothing but
        /// still redraws the room.
        /// </summary>
        void do_command(int verb, NounType noun)
        {
            // Converted from a massive if/elseif chain which was doing
            // simple numeric range tests. That wasn't valid C#, so it was
            // more conveniently converted to using the nearest SWITCH
            // statement.
            switch (verb)
            {
                // Move
                case 1:
                case 2:
                case 3:
                case 4: 
                    // Verbs N, S, E and W are 1 to 4, so subtracting 1 gives the exit array index
                    // 0 to 3.
                    move_dir(verb - 1);
                    break;
                // Take/Get things
                case 5:
                case 6:
                case 7:
                    verb_take(noun);
                    break;
                // Put/drop things
                case 8:
                case 9: 
                    verb_drop(noun);
                    break;
                // Inventory
                case 10:
                case 11:
                    verb_inventory();
                    break;
                // Look
                case 12:
                case 13:
                    verb_look(noun);
                    break;
                // Goes (direction)
                case 14: 
                    verb_go(noun);
                    break;
                // Say
                case 15: 
                    verb_xqy();
                    break;
                // Uses spray
                case 16: 
                    verb_spray(noun);
                    break;
                // Uses sword
                case 17:
                    verb_swing(noun);
                    break;
                // Uses gun
                case 18:
                case 19:
                    verb_fire(noun);
                    break;
                // Uses oil
                case 20:
                    verb_oil(noun);
                    break;
                case 21:
                    verb_kill(noun);
                    break;
                // Press panel
                case 22:
                    verb_panel();
                    break;
                case 23:
                    verb_climb(noun);
                    break;
                // Other versions of panel
                case 24:
                case 25:
                case 26:
                    verb_press(noun);
                    break;
                case 27:
                    verb_xyq();
                    break;
                // Say
                case 28:
                    verb_say(noun);
                    break;
                // "P" is a short form of drop, handled like cases 8 and 9.
                case 29:
                    verb_drop(noun);
                    break;
                case 30:
                    verb_help();
                    break;
            }
            // Runs after every dispatched command, including ones that ended the game, so the
            // header shows moves and removed objects and any enemy still present gets its attack.
            show_room();
        }


        /// <summary>
        /// Checks run in a fixed order: a missing exit first, then a live giant blocks every
        /// direction, then the snake blocks only north (index 0); cp changes only when all three
        /// pass. E.g. in room 10 with the snake present, N is fatal while S to 9 works.
        /// </summary>
        void move_dir(int direc)
        {
            if (p[cp].exit[direc] == 0)
            {
                szActionDescription += "There is no way to go that direction.\n";
            }
            else 
            {
                if (ob[12].room == cp)
                {
                    szActionDescription += "The giant won't let you leave!\n";
                }
                else 
                {
                    if (ob[7].room == cp && direc == 0)
                    {
                        szActionDescription += "The snake attacks!\n";
                        die();
                    }
                    else
                    {
                        cp = p[cp].exit[direc];
                        szActionDescription += "Ok\n";
                    }
                }
            }
        }

        /// <summary>
        /// Shared reply for verbs that need a noun, quoting the verb as typed.
        /// </summary>
        void verb_what()
        {
            szActionDescription += verb_str + " what?\n";
        }

        /// <summary>
        /// Several nouns share an object: CAN and OIL give 4, TREASU and CHEST give 9. GIANT gives
        /// the dead giant (13) when it lies in the given room and the live one (12) otherwise.
        /// Nouns with no object, such as directions, LADDER, XQY and XYQ, give 0, the placeholder,
        /// which initialize_game puts in room 0.
        /// </summary>
        int MapNounToObject(NounType noun, int room)
        {
            switch (noun)
            {
                case NounType.SWORD:  return 1;
                case NounType.KIT:    return 2;
                case NounType.SPIDER: return 3;
                case NounType.CAN:
                case NounType.OIL:    return 4;
                case NounType.DWARF : return 5;
                case NounType.SPRAY:  return 6;
                case NounType.SNAKE : return 7;
                case NounType.ARMOR : return 8;
                case NounType.TREASU:
                case NounType.CHEST:  return 9;
                case NounType.PHASER: return 10;
                case NounType.PANEL:  return 11;
                case NounType.GIANT:  return (ob[13].room == room) ? 13 : 12;
                case NounType.DOOR:   return 14;
                default:              return 0;
            }
        }


        /// <summary>
        /// Moves one object into room 16 after filtering out nouns that cannot be carried,
        /// enforcing a carrying limit, and checking that the object is here and not guarded.
        /// </summary>
        void verb_take(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }
            else if (noun <= NounType.WEST)
            {
                szActionDescription += "I don't get it.\n";
                return;
            }
            // Creatures and fixtures are refused by noun before any room check, so the reply is
            // the same whether or not they are present.
            switch(noun)
            {
                case NounType.SPIDER:
                case NounType.DWARF:
                case NounType.SNAKE:
                    szActionDescription += "It's beyond your power to do that.\n";
                    return;
                case NounType.PANEL:
                case NounType.GIANT:
                case NounType.LADDER:
                case NounType.DOOR:
                case NounType.XQY:
                case NounType.XYQ:
                    szActionDescription += "It's beyond your power to do that.\n";
                    return;
            }

            // Check carrying capacity
            int carried = 0;
            // Counts objects in room 16; taking is allowed while six or fewer are held, so up to
            // seven can be carried: holding 6 passes and holding 7 is refused.
            for (int i = 1; i < ob.Length; i++)
            {
                if (ob[i].room == 16)
                {
                    carried++;
                }
            }
            if (carried > 6)
            {
                szActionDescription += "You are currently holding too much. Try: TAKE INVENTORY\n";
                return;
            }

            // Convert from noun to object index.
            int useobject = MapNounToObject(noun, cp);
            // A noun mapped to 0 also ends here, because the placeholder sits in room 0 rather
            // than in the player's room.
            if (ob[useobject].room != cp)
            {
                szActionDescription += "You don't see it here.\n";
                return;
            }
            else if (useobject == 2 && ob[3].room == cp)
            {
                szActionDescription += "The spider attacks!\n";
                die();
                return;
            }
            else if (useobject == 6 && ob[5].room == cp)
            {
                szActionDescription += "The dwarf won't let you!\n";
                return;
            }
            szActionDescription += "Ok\n";
            // Taking only re-homes the object to room 16, so its room text drops out of show_room.
            ob[useobject].room = 16;
        }

        /// <summary>
        /// Lists each carried object's inventory name followed by ".  ", starting a new line when
        /// the next name would push the running column past 77.
        /// </summary>
        void verb_inventory()
        {
            szActionDescription += "You are currently holding the following:\n";
            bool haveAny = false;
            int letterC = 0;
            for (int i = 0; i < ob.Length; i++)
            {
                if (ob[i].room == 16)
                {
                    haveAny = true;
                    // letterC counts characters on the current line including the 3-character
                    // separators; e.g. after "Worn-down sword.  " it is 18, and a name is moved to
                    // a new line only if its length plus that count exceeds 77.
                    if (ob[i].name.Length + letterC > 77)
                    {
                        szActionDescription += "\n";
                        letterC = 0;
                    }
                    szActionDescription += ob[i].name + ".  ";
                    letterC += ob[i].name.Length + 3;
                }
            }
            if (!haveAny)
            {
                szActionDescription += "Nothing at all";
            }
            szActionDescription += "\n";
        }

        /// <summary>
        /// Reverses verb_take by setting the object's room to cp; unlike take, fixtures and
        /// creatures are not filtered by noun but fall through to the holding check.
        /// </summary>
        void verb_drop(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }
            // Convert from noun to object index.
            if (noun >= NounType.NORT && noun <= NounType.WEST)
            {
                szActionDescription += "I don't get it.\n";
                return;
            }
            // Passing 16 makes GIANT resolve to the dead giant only if that one is carried.
            int useobject = MapNounToObject(noun, 16);
            if (ob[useobject].room != 16)
            {
                szActionDescription += "You aren't holding it.\n";
                return;
            }
            szActionDescription += "Ok\n";
            ob[useobject].room = cp;
            // Dropping the kit where the snake is sends the snake to room 0, which lifts
            // move_dir's block on going north from room 10.
            if (useobject == 2 && ob[7].room == cp)
            {
                szActionDescription += "The snake turns white with fear at the sight of the kit,\nand flees for its life.\n";
                ob[7].room = 0;
            }
        }

        /// <summary>
        /// Repeats the header text as of the last show_room; the noun is ignored.
        /// </summary>
        void verb_look(NounType noun)
        {
            szActionDescription += szRoomDescription + "\n";
        }

        /// <summary>
        /// GO needs one of the four direction nouns; their enum values 1 to 4, minus 1, give the
        /// same exit indexes that move_dir gets from N, S, E and W.
        /// </summary>
        void verb_go(NounType noun)
        {
            switch (noun)
            {
                case NounType.none:
                    szActionDescription += "Specify a direction, too.\n";
                    break;
                case NounType.NORT:
                case NounType.SOUT:
                case NounType.EAST:
                case NounType.WEST:
                    move_dir((int)noun - 1);
                    break;
                default:
                    szActionDescription += "You can't go to a " + noun_str + ".\n";
                    break;
            }
        }

        /// <summary>
        /// Reached as a verb or through SAY XQY; it changes nothing and only hints that the letters
        /// go in another order.
        /// </summary>
        void verb_xqy()
        {
            szActionDescription += "Nothing happens.  Don't forget, the letters may not necessarily belong in the\norder they appeared.\n";
        }
        /// <summary>
        /// Needs the spray carried, and the noun is not checked. Only the spider reacts; killing it
        /// sends it to room 0, which makes the kit in room 6 safe to take.
        /// </summary>
        void verb_spray(NounType noun)
        {
            if (ob[6].room != 16)
            {
                szActionDescription += "You have nothing to spray.\n";
                return;
            }
            if (ob[3].room != cp)
            {
                szActionDescription += "It smells powerful.\n";
                return;
            }
            szActionDescription += "The spider inhales the spray, staggers away, and finally dies.\n";
            ob[3].room = 0;
        }
        /// <summary>
        /// The sword can kill only the dwarf, with a 50% chance per swing since Random.Next(1, 3)
        /// returns 1 or 2; the spider, snake and giant just absorb the blow.
        /// </summary>
        void verb_swing(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }
            if (noun != NounType.SWORD)
            {
                szActionDescription += "There's no reason to swing a " + noun_str + ".\n";
                return;
            }
            if (ob[1].room != 16)
            {
                szActionDescription += "You aren't holding it.\n";
                return;
            }
            if (ob[5].room != cp && ob[12].room != cp && ob[7].room != cp && ob[3].room != cp)
            {
                szActionDescription += "There is nothing here to attack!\n";
                return;
            }
            // Reached only when at least one creature is present, so if it is not the dwarf it is
            // one of the others.
            if (ob[5].room != cp)
            {
                szActionDescription += "Your sword bounces harmlessly off the opponent's tough hide.\n";
                return;
            }
            if (rnd.Next(1, 3) == 1)
            {
                szActionDescription += "The swing missed the dwarf!\n";
                return;
            }
            szActionDescription += "You killed a little dwarf.\nHis body vanishes in a cloud of greasy white smoke.\n";
            ob[5].room = 0;
        }
        /// <summary>
        /// The noun is ignored; with the phaser carried, the giant is hit before the dwarf when
        /// both are present.
        /// </summary>
        void verb_fire(NounType noun)
        {
            if (ob[10].room != 16)
            {
                szActionDescription += "You have nothing to " + verb_str + "!\n";
                return;
            }
            if (ob[5].room != cp && ob[12].room != cp)
            {
                szActionDescription += "There is nothing here worth shooting at.  Believe me.\n";
                return;
            }
            if (ob[12].room == cp)
            {
                szActionDescription += "The giant cannot withstand phaser fire, so he dies.\n";
                // The live giant is swapped for the dead giant object in the same room, which
                // lifts move_dir's giant block and stops the giant's attacks in show_room.
                ob[12].room = 0;
                ob[13].room = cp;
                return;
            }
            szActionDescription += "You disintegrated a little dwarf.\nHis body vanishes in a cloud of greasy white smoke.\n";
            ob[5].room = 0;
        }

        /// <summary>
        /// Only DOOR in the door's room has an effect: the door object is removed and that room's
        /// south exit is set to 15, the ladder room.
        /// </summary>
        void verb_oil(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }
            if (ob[4].room != 16)
            {
                szActionDescription += "You don't have any oil.\n";
                return;
            }
            if (noun != NounType.DOOR)
            {
                szActionDescription += "What good would it be to oil a " + noun_str + "?\n";
                return;
            }
            if (ob[14].room != cp)
            {
                szActionDescription += "You don't see it here.\n";
                return;
            }
            szActionDescription += "The door swings open, and falls away.\n";
            ob[14].room = 0;
            // In normal play cp is 14 here, since DOOR can be neither taken nor dropped; this is
            // the one exit that verb_save and verb_load store, as p[14].exit[1].
            p[cp].exit[1] = 15;
        }
        void verb_kill(NounType noun)
        {
            szActionDescription += "Be more specific.  Try swinging or firing.\n";
        }
        /// <summary>
        /// The panel is object 11 in room 11; using it moves the player straight into room 12, the
        /// secret passage, which no exit entry leads to.
        /// </summary>
        void verb_panel()
        {
            if (ob[11].room != cp)
            {
                szActionDescription += "You don't see it here.\n";
                return;
            }
            szActionDescription += "Ok\n";
            cp = 12;
        }
        /// <summary>
        /// Climbing the ladder in room 15 is the only way to win, and room 15 is reached only after
        /// the door in room 14 has been oiled open.
        /// </summary>
        void verb_climb(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }
            if (noun != NounType.LADDER)
            {
                szActionDescription += "You can't climb a " + noun_str + ".\n";
                return;
            }
            if (cp != 15)
            {
                szActionDescription += "You don't see it here.\n";
                return;
            }
            win();
        }

        /// <summary>
        /// PRESS, PUSH and TOUCH share this handler, so the reply builds its gerund from the typed
        /// verb, e.g. "push door" gives "There's no sense in pushing a door."
        /// </summary>
        void verb_press(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }
            if (noun != NounType.PANEL)
            {
                szActionDescription += "There's no sense in " + verb_str + "ing a " + noun_str + ".\n";
                return;
            }
            verb_panel();
        }

        /// <summary>
        /// The correct magic word switches between rooms 12 and 13, which no exits link; anywhere
        /// else it does nothing.
        /// </summary>
        void verb_xyq()
        {
            if (cp == 12)
            {
                szActionDescription += "Bamf!\n";
                cp = 13;
            }
            else if (cp == 13)
            {
                szActionDescription += "Boink!\n";
                cp = 12;
            }
            else
            {
                szActionDescription += "Nothing happens\n";
            }
        }

        /// <summary>
        /// SAY hands the two magic words to their verb handlers, so both forms behave alike; any
        /// other noun only reports that nothing happens.
        /// </summary>
        void verb_say(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }
            switch(noun)
            {
                case NounType.XQY:
                    verb_xqy();
                    break;
                case NounType.XYQ:
                    verb_xyq();
                    break;
                default:
                    szActionDescription += "Nothing happens\n";
                    break;
            }
        }
        /// <summary>
        /// Fixed text naming the movement, take, drop, inventory and look words, but none of the
        /// puzzle verbs.
        /// </summary>
        void verb_help()
        {
            szActionDescription += "To move about, use the directions NORTH, SOUTH, EAST, and WEST (N, S, E, and\n"
                +"W will suffice) and/or GO.  To pick up something, say GET, TAKE, or .; to put\n"
                +"it down say DROP, PUT, or P.  To see what you are holding, say I or INVENT;\n"
                +"to look about the room again, say L or LOOK.\n";
        }

        #region Save and Load test functions


        /// <summary>
        /// Writes one number per line: the room of each of the ob.Length objects (15 lines,
        /// placeholder included), then room 14's south exit, then cp. Room names, other exits and
        /// the transcript are not saved, so verb_load has to read the values back in this same
        /// order.
        /// </summary>
        internal void verb_save()
        {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".sav"; 
            dlg.Filter = "Save files (.sav)|*.sav"; 
            
            // Show save file dialog box
            bool? result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // Save document
                string filename = dlg.FileName;
                StreamWriter sw;
                try
                {
                    // Only opening the file is guarded; a failure is reported in the transcript
                    // and redrawn at once, because no key press triggers a redraw here.
                    sw = new StreamWriter(filename);
                }
                catch (Exception e)
                {
                    szActionDescription += "Error creating file \"" + filename + "\":\n" + e.Message + "\n";
                    this.InvalidateVisual();
                    return;
                }
                for (int i = 0; i < ob.Length; i++)
                {
                    sw.WriteLine(ob[i].room);
                }
                // The only exit the game changes while running, opened by verb_oil.
                sw.WriteLine(p[14].exit[1]);
                sw.WriteLine(cp);

                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Reads the 17 lines that verb_save writes, in the same order, parsing each as an integer.
        /// </summary>
        internal void verb_load()
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".sav"; 
            dlg.Filter = "Save files (.sav)|*.sav"; 
            
            // Show open file dialog box
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Load document
                string filename = dlg.FileName;
                StreamReader sr;
                try
                {
                    sr = new StreamReader(filename);
                }
                catch (Exception e)
                {
                    szActionDescription += "Could not open \"" + filename + "\":\n" + e.Message + "\n";
                    this.InvalidateVisual();
                    return;
                }
                string line;
                try
                {
                    // Values are applied as they are read, so if a later line is missing or not a
                    // number, the objects read before it already hold their new rooms; the handler
                    // below then ends the adventure instead of playing on from those values.
                    for (int i = 0; i < ob.Length; i++)
                    {
                        line = sr.ReadLine();
                        // A missing line gives a null string, which Int32.Parse rejects with an
                        // exception caught below.
                        ob[i].room = Int32.Parse(line);
                    }
                    line = sr.ReadLine();
                    p[14].exit[1] = Int32.Parse(line);
                    line = sr.ReadLine();
                    cp = Int32.Parse(line);

                    sr.Close();
                    // A loaded game can be played on, even after the adventure has ended.
                    textBox1.Visibility = Visibility.Visible;
                    // Rebuilds the header for the loaded room; an enemy in that room attacks at
                    // once.
                    show_room();
                    this.InvalidateVisual();
                }
                catch (Exception e)
                {
                    sr.Close();
                    szActionDescription += "Error reading \"" + filename + "\":\n" + e.Message + "\n";
                    adventure_over();
                    this.InvalidateVisual();
                    return;
                }
            }

        }


        #endregion

        /// <summary>
        /// Appends the death text and ends the game; the calling command still finishes, and
        /// do_command's later show_room still runs and may append more text.
        /// </summary>
        void die()
        {
            szActionDescription += "\nOh dear.  It looks like you have died.\n"
                +"Well, TOO bad.  Guess we'll just have to try again with the XJZ-7 Mark XXVII.";
            adventure_over();

        }

        /// <summary>
        /// Prints the ending, then judges the result only by three carried items: the sword, the
        /// armor and the treasure chest. Any one of them counts as a win; the phaser, kit and other
        /// items do not count.
        /// </summary>
        void win()
        {
            szActionDescription += "You ascend into the light of day!\n"
                +"   As you eyes adjust to the unaccustomed brilliance, you make out several\n"
                +"figures moving toward you.  Straining, you finally make out the details.\n"
                +"It's an entire army of foot soldiers and cavaliers, rushing onward to\n"
                +"vanquish some enemy country and trampling everything in their path!  In a\n"
                +"panic, you realize that after all your hard work in trying to esacpe from\n"
                +"that dungeon, the end has come anyway.\n"
                +"   When SUDDENLY, what to your wondering eyes should appear but -- can it\n"
                +"be?! -- yes, it is!  It's a TIME RAY!!!\n"
                +"   (You can tell it's a time ray from the blue and purple stripes.)\n"
                +"   As the ray envelops you, the world congeals and slips out of horizontal-\n"
                +"hold, your senses boggle like Swiss cheese in a chocolate factory, and\n"
                +"you hear the voice of your mother calling you to dinner from early early on\n"
                +"in your childhood.  At last, the welcome madness ends, and as the lab room\n"
                +"comes back into focus, the chief technician says to you, \"Oh, so it worked\n"
                +"this time.  Did you feel anything while you were gone?\"\n";
            szActionDescription += "The valuable items you have recovered:\n";
            bool bFound = false;
            if (ob[1].room == 16)
            {
                bFound = true;
                szActionDescription += "A " + ob[1].name + "\n";
            }
            if (ob[8].room == 16)
            {
                bFound = true;
                szActionDescription += "A suit of armor\n";
            }
            if (ob[9].room == 16)
            {
                bFound = true;
                szActionDescription += "A " + ob[9].name + "\n";
            }
            if (bFound)
            {
                szActionDescription += "You have been commended for your haul, and have *REALLY* won this game!\n";
                
            }
            else
            {
                szActionDescription += "You have brought back nothing of value.\n"
                    +"So even though you made it back, you lose the game!\n";
            }
            adventure_over();
        }

        /// <summary>
        /// Hiding the text box is what stops further commands, since textBox1_KeyDown handles keys
        /// typed into it, and it also keeps DrawContents from drawing the prompt; verb_load makes
        /// it visible again.
        /// </summary>
        void adventure_over()
        {
            textBox1.Visibility = Visibility.Hidden;
            szActionDescription += "\n\nThe adventure has ended.\n\n";
        }

        // Copied these to the end to get them out of the way.

        struct place
        {
            /// <summary>
            /// place is a value type, so changes must go through its slot in p; exit is an array,
            /// though, so p[cp].exit[1] = 15 alters the shared array in place.
            /// </summary>
            public string name;
            /// <summary>
            /// Destination room per direction, 0 meaning no passage.
            /// </summary>
            public int[] exit;
            // N, S, E, W
            public place(string theName, int north, int south, int east, int west)
            {
                // Four slots, in the order used by exit_name in show_room and by move_dir's index.
                exit = new int[4];
                name = theName;
                exit[0] = north;
                exit[1] = south;
                exit[2] = east;
                exit[3] = west;
            }
        }

        /// <summary>
        /// A value type: the code updates ob[i].room directly in the array, because changing a
        /// local copy would leave the game state as it was.
        /// </summary>
        struct adventure_object
        {
            public string descriptionInRoom;
            public string name;
            /// <summary>
            /// 0 means removed from play, 16 means carried, and 1 to 15 is a room in p.
            /// </summary>
            public int room;
            public adventure_object(string description, string theName, int startingRoom)
            {
                descriptionInRoom = description;
                name = theName;
                room = startingRoom;
            }
        }

        /// <summary>
        /// Member order must match noun_name in input_command, because a noun's table index is cast
        /// straight to this enum; the first two directions use the shortened names NORT and SOUT.
        /// </summary>
        enum NounType
        {
            none,
            NORT, SOUT, EAST, WEST, SWORD, KIT, SPIDER, CAN, OIL, DWARF, SPRAY,
            SNAKE, ARMOR, TREASU, CHEST, PHASER, PANEL, GIANT, DOOR, LADDER,
            XQY, XYQ,
            /// <summary>
            /// Sentinel equal to the number of noun_name entries; the lookup loop stops on it and
            /// input_command never returns it.
            /// </summary>
            last
        }

    }
}
