/*
 * Serves emoji images on Android by cutting square tiles out of one bundled sprite-sheet drawable,
 * as this platform's NativeEmojiLoader. A caller may start Prepare so that a worker thread decodes
 * the sheet and builds the name table. FileExists and GetImage also work without Prepare, because
 * each one builds whatever is still missing. GetImage strips a ".png" suffix, looks up the slot
 * number, splits it into a column and a row, and GetEmoji draws the sheet at a negative offset
 * onto a canvas the size of one tile. The decoded sheet and the name table are instance fields
 * shared by all calls, and the table builder locks on the instance so that concurrent callers wait
 * for a single build.
 */
using System;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.Drawing;
using Android.Content;
using Xamarin.Forms;
using static galsarex.Tools.EmojiLoader;
using System.Threading.Tasks;
using System.Collections.Generic;
using galsarex.android.Helpers;

namespace galsarex.android.Main.Tools
{
    /// <summary>
    /// Cuts single emojis out of one bundled sprite sheet of 7 columns by 109 rows. The bitmap and
    /// the name-to-slot dictionary are each built at most once and then reused.
    /// </summary>
    class EmojiLoaderAndroid : NativeEmojiLoader
    {
        /// <summary>
        /// Together with spriteSheetRows, this must match the layout of the emoji_spritesheet_7_109
        /// drawable. The tile width is the bitmap width divided by this value, and the slot
        /// arithmetic uses the row count. 7 × 109 = 763 slots, which matches the dictionary's
        /// highest slot, 762.
        /// </summary>
        private int spriteSheetColumns = 7;
        /// <summary>
        /// The row count is the divisor that turns a slot into a row and a column in GetImage. It
        /// does not set the tile height, which GetEmoji takes from the width. Changing it without
        /// laying out the image again moves every tile past slot 108. With 110 rows, for example,
        /// slot 109 would map to row 109 of column 0 instead of row 0 of column 1.
        /// </summary>
        private int spriteSheetRows = 109;
        /// <summary>
        /// Maps an emoji name without ".png" to its slot in the sheet, counted from 0. It stays
        /// null until EnsureDictSetup runs.
        /// </summary>
        private Dictionary<string, int> emojiToSlot;
        /// <summary>
        /// This decoded sheet is shared by every GetImage call and is never recycled here. Each
        /// cut-out emoji is a new bitmap drawn from it.
        /// </summary>
        private Bitmap spriteBitmap;
        /// <summary>
        /// Counts GetEmoji calls; it is used only for the log line.
        /// </summary>
        int count = 0;

        /// <summary>
        /// The constructor loads nothing. The sheet and the table stay null until Prepare,
        /// FileExists or GetImage first runs, so creating an instance touches no resources.
        /// </summary>
        public EmojiLoaderAndroid()
        {

        }

        /// <summary>
        /// Reports whether the sheet has a tile for this name. The name may be given with or
        /// without a trailing ".png".
        /// </summary>
        public override bool FileExists(string filename)
        {
            // Builds the lookup on first use, so this can be called before Prepare or GetImage.
            EnsureDictSetup();
            // Only an exact lowercase ".png" suffix is stripped. Any other extension stays and
            // will not match a key. A null filename throws here.
            if (filename.EndsWith(".png"))
                filename = filename.Substring(0, filename.Length - 4);

            // The lookup is exact and case-sensitive, using the dictionary's default comparer.
            return emojiToSlot.ContainsKey(filename);
        }

        /// <summary>
        /// Starts decoding the sheet and building the lookup on a worker thread and returns at
        /// once. Nothing waits for it. GetImage and FileExists repeat the same null checks, so they
        /// still work if this has not finished or was never called.
        /// </summary>
        public override void Prepare()
        {
            // The task that Task.Run returns is neither stored nor awaited. An exception thrown
            // inside it, such as one from a failed decode or from a duplicate key while the table
            // is filled, is therefore not passed back to the caller of Prepare.
            Task.Run(() =>
            {
                // If GetImage has already decoded the sheet, this check skips a second decode. The
                // field is written only after DecodeResource returns.
                if (spriteBitmap == null)
                {
                    // Decoding the full sheet is the slow step that this method moves off the
                    // calling thread.
                    spriteBitmap = BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Resource.Drawable.emoji_spritesheet_7_109);
                }

                // The table is built after the decode, in the same task. EnsureDictSetup is
                // synchronized, so if a FileExists or GetImage call is already building it, this
                // call waits and then returns at once, and the same holds the other way round.
                EnsureDictSetup();
            });
        }

        /// <summary>
        /// Returns the emoji's square tile as an ImageSource, or null when the name has no slot.
        /// The first call decodes the sheet itself if Prepare has not already done so.
        /// </summary>
        public override ImageSource GetImage(string filename)
        {
            // When Prepare's task has already stored the sheet, this check skips the decode. A
            // caller that ran Prepare early then pays only for the lookup and for copying one
            // tile.
            if (spriteBitmap == null)
            {
                // This is the same decode as in Prepare. Here it runs on the caller's thread if
                // the sheet is not loaded yet.
                spriteBitmap = BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Resource.Drawable.emoji_spritesheet_7_109);
            }

            // The table must be complete before the ContainsKey check below. If Prepare's task is
            // still filling it, this call blocks on the instance lock until the fill ends, so it
            // never reads a half-built dictionary.
            EnsureDictSetup();

            // Strip ".png" in case it is part of the emoji.
            if (filename.EndsWith(".png"))
                filename = filename.Substring(0, filename.Length - 4);

            // This line is written on every call, after the suffix is stripped, so the log shows
            // the exact key that will be looked up. For an unknown name, the warning below follows
            // it.
            Console.WriteLine("filename is " + filename);

            // An unknown name gives a logged warning and a null result instead of an exception.
            if (!emojiToSlot.ContainsKey(filename))
            {
                // No exception is thrown, so this line is the only trace of a name that has no
                // slot. That includes a name whose letter case differs from its key and one that
                // ends in an extension other than ".png".
                Console.WriteLine("FileCheckerAndroid - >> WARNING << - SpriteSheet does not contain image for emoji with filename " + filename);
                // Callers must handle a null ImageSource. FileExists gives false for exactly the
                // same names, since both methods strip the suffix the same way and test the same
                // dictionary.
                return null;
            }

            // The indexer cannot throw here because ContainsKey has just passed. For the names in
            // the table, the value lies between 0 and 762.
            int emojiIndex = emojiToSlot[filename];

            // The sheet is filled column by column, 109 slots per column, so the remainder gives
            // the row and the quotient gives the column. For example, slot 110 gives row 110 % 109
            // = 1 and column 110 / 109 = 1, and slot 762 gives row 108 and column 6.
            int row = emojiIndex % spriteSheetRows;
            // For the 763 slots this gives columns 0 to 6 and rows 0 to 108. Slot 108 is the last
            // row of column 0, and slot 109 moves to the top of column 1.
            int column = emojiIndex / spriteSheetRows;

            // The arguments are passed in (column, row) order to match the GetEmoji signature.
            var emoji = GetEmoji(spriteBitmap, column, row);

            // Only the Bitmap inside the drawable is passed on to become the Xamarin.Forms image.
            return ImageConverter.BitmapToImageSource(emoji.Bitmap);
        }

        /// <summary>
        /// Copies one square tile out of the sheet into a new ARGB_8888 bitmap. Tiles are assumed
        /// square, with side equal to the sheet width divided by the column count. The row index is
        /// multiplied by that same width, so the sheet height must be 109 times the tile width for
        /// the rows to line up.
        /// </summary>
        private BitmapDrawable GetEmoji(Bitmap bitmap, int column, int row)
        {
            // Integer division: a 700-pixel-wide sheet gives 100-pixel tiles. Any leftover width
            // pixels are ignored.
            var emojiWidth = bitmap.Width / spriteSheetColumns;
            // The log shows the count before the increment, so the first tile that is cut logs
            // count 0.
            Console.WriteLine("Showing image for count " + count);
            // The counter is a plain instance field that grows with each call, including repeated
            // requests for the same emoji. It has no effect on the image.
            count++;
            // Each call makes a new bitmap, and nothing here caches tiles, so two requests for the
            // same name give two separate bitmaps. ARGB_8888 takes 4 bytes per pixel, so a
            // 100-pixel tile uses 100 × 100 × 4 = 40,000 bytes. If the sheet is narrower than 7
            // pixels, emojiWidth is 0 and Android's CreateBitmap rejects that size with an
            // exception.
            Bitmap emojiBitmap = Bitmap.CreateBitmap(emojiWidth, emojiWidth, Bitmap.Config.Argb8888);
            // The canvas draws into the new tile bitmap, so the tile's size, not the sheet's,
            // limits what is kept.
            Canvas canvas = new Canvas(emojiBitmap);

            // Drawing the whole sheet at negative offsets moves the wanted tile to (0,0). The
            // canvas is exactly one tile in size, so everything else is clipped away. For example,
            // column 1 and row 1 with 100-pixel tiles draw the sheet at (-100, -100).
            int left = -column * emojiWidth;
            // The vertical offset also uses emojiWidth, because tiles are taken to be square. For
            // the last slot, 762, with 100-pixel tiles, column 6 and row 108 give left = -600 and
            // top = -10,800. The sheet must therefore be at least 10,900 pixels tall for that tile
            // to be whole.
            int top = -row * emojiWidth;

            // The Paint argument is null, so the sheet is drawn with default settings. The sheet
            // bitmap is only read here and is never changed, which lets every call share it.
            canvas.DrawBitmap(bitmap, left, top, null);

            // The tile is wrapped with the application's Resources. GetImage takes the Bitmap back
            // out of this drawable, so only the bitmap reaches the caller of GetImage.
            return new BitmapDrawable(Android.App.Application.Context.Resources, emojiBitmap);
        }

        /// <summary>
        /// Builds the name-to-slot table once. Every later call returns at once because the field
        /// is no longer null. Synchronized, so a caller waits while another thread builds it.
        /// Slot numbers run from 0 to 762 without gaps, and each one must match
        /// the tile's position in the sheet image. Inserting or removing a name shifts every tile
        /// after it unless the image is changed in the same way. Dictionary.Add throws on a
        /// duplicate key, so each name may appear only once.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void EnsureDictSetup()
        {
            // The null test runs under the lock, so once one caller has filled the table, every
            // later call from any thread returns here without work. The field is assigned before
            // the Add calls run. FileExists and GetImage read it only after calling this method
            // and waiting on the same lock, so they never see it half filled. If an Add throws,
            // the field stays non-null with only the entries added so far, and later calls return
            // here with that partial table.
            if (emojiToSlot != null) return;
            // The default string comparer is ordinal and case-sensitive, so a key must match a
            // stored name character for character, including the double underscore in the first
            // key. No capacity is given, so the dictionary grows as the 763 entries are added.
            emojiToSlot = new Dictionary<string, int>();
            // Slot 0 is the top-left tile: row 0, column 0.
            emojiToSlot.Add("emoji__alt_pistol", 0);
			// Slot 1 is row 1 of column 0, directly below slot 0, because slots run down each
			// column before moving to the right.
			emojiToSlot.Add("emoji_activity_1st_place_medal", 1);
			// Each slot number is written out as a literal. Dictionary.Add checks only keys, so
			// two names given the same slot would both load without error and show the same tile,
			// and a skipped number would leave a tile that no name reaches.
			emojiToSlot.Add("emoji_activity_american_football", 2);
			emojiToSlot.Add("emoji_activity_artist_palette", 3);
			emojiToSlot.Add("emoji_activity_badminton", 4);
			emojiToSlot.Add("emoji_activity_baseball", 5);
			emojiToSlot.Add("emoji_activity_basketball", 6);
			emojiToSlot.Add("emoji_activity_bow_and_arrow", 7);
			emojiToSlot.Add("emoji_activity_bowling", 8);
			emojiToSlot.Add("emoji_activity_boxing_glove", 9);
			emojiToSlot.Add("emoji_activity_chess_pawn", 10);
			emojiToSlot.Add("emoji_activity_circus_tent", 11);
			emojiToSlot.Add("emoji_activity_clapper_board", 12);
			emojiToSlot.Add("emoji_activity_cricket_game", 13);
			emojiToSlot.Add("emoji_activity_curling_stone", 14);
			emojiToSlot.Add("emoji_activity_direct_hit", 15);
			emojiToSlot.Add("emoji_activity_drum", 16);
			emojiToSlot.Add("emoji_activity_field_hockey", 17);
			emojiToSlot.Add("emoji_activity_fishing_pole", 18);
			emojiToSlot.Add("emoji_activity_flag_in_hole", 19);
			emojiToSlot.Add("emoji_activity_game_die", 20);
			emojiToSlot.Add("emoji_activity_goal_net", 21);
			emojiToSlot.Add("emoji_activity_guitar", 22);
			emojiToSlot.Add("emoji_activity_headphone", 23);
			emojiToSlot.Add("emoji_activity_horse_racing", 24);
			emojiToSlot.Add("emoji_activity_ice_hockey", 25);
			emojiToSlot.Add("emoji_activity_ice_skate", 26);
			emojiToSlot.Add("emoji_activity_jigsaw", 27);
			emojiToSlot.Add("emoji_activity_lacrosse", 28);
			// The man_, person_ and woman_ forms of an activity each have their own slot. The
			// lookup is exact, so there is no fallback from one form to another, and each spelling
			// must be requested as stored.
			emojiToSlot.Add("emoji_activity_man_biking", 29);
			emojiToSlot.Add("emoji_activity_man_bouncing_ball", 30);
			emojiToSlot.Add("emoji_activity_man_cartwheeling", 31);
			emojiToSlot.Add("emoji_activity_man_climbing", 32);
			emojiToSlot.Add("emoji_activity_man_golfing", 33);
			emojiToSlot.Add("emoji_activity_man_in_lotus_position", 34);
			emojiToSlot.Add("emoji_activity_man_juggling", 35);
			emojiToSlot.Add("emoji_activity_man_lifting_weights", 36);
			emojiToSlot.Add("emoji_activity_man_mountain_biking", 37);
			emojiToSlot.Add("emoji_activity_man_playing_handball", 38);
			emojiToSlot.Add("emoji_activity_man_playing_water_polo", 39);
			emojiToSlot.Add("emoji_activity_man_rowing_boat", 40);
			emojiToSlot.Add("emoji_activity_man_surfing", 41);
			emojiToSlot.Add("emoji_activity_man_swimming", 42);
			emojiToSlot.Add("emoji_activity_martial_arts_uniform", 43);
			emojiToSlot.Add("emoji_activity_men_wrestling", 44);
			emojiToSlot.Add("emoji_activity_microphone", 45);
			emojiToSlot.Add("emoji_activity_military_medal", 46);
			emojiToSlot.Add("emoji_activity_musical_keyboard", 47);
			emojiToSlot.Add("emoji_activity_musical_score", 48);
			emojiToSlot.Add("emoji_activity_people_wrestling", 49);
			emojiToSlot.Add("emoji_activity_performing_arts", 50);
			emojiToSlot.Add("emoji_activity_person_biking", 51);
			emojiToSlot.Add("emoji_activity_person_bouncing_ball", 52);
			emojiToSlot.Add("emoji_activity_person_cartwheeling", 53);
			emojiToSlot.Add("emoji_activity_person_climbing", 54);
			emojiToSlot.Add("emoji_activity_person_in_lotus_position", 55);
			emojiToSlot.Add("emoji_activity_person_juggling", 56);
			emojiToSlot.Add("emoji_activity_person_lifting_weights", 57);
			emojiToSlot.Add("emoji_activity_person_mountain_biking", 58);
			emojiToSlot.Add("emoji_activity_person_playing_handball", 59);
			emojiToSlot.Add("emoji_activity_person_playing_water_polo", 60);
			emojiToSlot.Add("emoji_activity_person_rowing_boat", 61);
			emojiToSlot.Add("emoji_activity_person_surfing", 62);
			emojiToSlot.Add("emoji_activity_person_swimming", 63);
			emojiToSlot.Add("emoji_activity_ping_pong", 64);
			emojiToSlot.Add("emoji_activity_pool_8_ball", 65);
			emojiToSlot.Add("emoji_activity_reminder_ribbon", 66);
			emojiToSlot.Add("emoji_activity_rosette", 67);
			emojiToSlot.Add("emoji_activity_rugby_football", 68);
			emojiToSlot.Add("emoji_activity_running_shirt", 69);
			emojiToSlot.Add("emoji_activity_saxophone", 70);
			emojiToSlot.Add("emoji_activity_skateboard", 71);
			emojiToSlot.Add("emoji_activity_skier", 72);
			emojiToSlot.Add("emoji_activity_skis", 73);
			emojiToSlot.Add("emoji_activity_sled", 74);
			emojiToSlot.Add("emoji_activity_slot_machine", 75);
			emojiToSlot.Add("emoji_activity_snowboarder", 76);
			emojiToSlot.Add("emoji_activity_soccer_ball", 77);
			emojiToSlot.Add("emoji_activity_softball", 78);
			emojiToSlot.Add("emoji_activity_sports_medal", 79);
			emojiToSlot.Add("emoji_activity_tennis", 80);
			emojiToSlot.Add("emoji_activity_trophy", 81);
			emojiToSlot.Add("emoji_activity_trumpet", 82);
			emojiToSlot.Add("emoji_activity_video_game", 83);
			emojiToSlot.Add("emoji_activity_violin", 84);
			emojiToSlot.Add("emoji_activity_volleyball", 85);
			emojiToSlot.Add("emoji_activity_woman_biking", 86);
			emojiToSlot.Add("emoji_activity_woman_bouncing_ball", 87);
			emojiToSlot.Add("emoji_activity_woman_cartwheeling", 88);
			emojiToSlot.Add("emoji_activity_woman_climbing", 89);
			emojiToSlot.Add("emoji_activity_woman_golfing", 90);
			emojiToSlot.Add("emoji_activity_woman_in_lotus_position", 91);
			emojiToSlot.Add("emoji_activity_woman_juggling", 92);
			emojiToSlot.Add("emoji_activity_woman_lifting_weights", 93);
			emojiToSlot.Add("emoji_activity_woman_mountain_biking", 94);
			emojiToSlot.Add("emoji_activity_woman_playing_handball", 95);
			emojiToSlot.Add("emoji_activity_woman_playing_water_polo", 96);
			emojiToSlot.Add("emoji_activity_woman_rowing_boat", 97);
			emojiToSlot.Add("emoji_activity_woman_surfing", 98);
			emojiToSlot.Add("emoji_activity_woman_swimming", 99);
			// Slot 100, the last activity entry, is row 100 of column 0. The activity names fill
			// slots 1 to 100.
			emojiToSlot.Add("emoji_activity_women_wrestling", 100);
			// These two diversity entries sit between the activities and the flags, at rows 101
			// and 102 of column 0. Adding or removing one here shifts every flag after them by one
			// tile.
			emojiToSlot.Add("emoji_diversity_man_health_worker_light_skin_tone", 101);
			emojiToSlot.Add("emoji_diversity_writing_hand_light_skin_tone", 102);
			// The flag entries start at slot 103, which is row 103 of column 0, and run through
			// slot 370.
			emojiToSlot.Add("emoji_flags_afghanistan", 103);
			emojiToSlot.Add("emoji_flags_aland_islands", 104);
			emojiToSlot.Add("emoji_flags_albania", 105);
			emojiToSlot.Add("emoji_flags_algeria", 106);
			emojiToSlot.Add("emoji_flags_american_samoa", 107);
			// Slot 108 is the last row of column 0, because 108 % 109 = 108 and 108 / 109 = 0.
			emojiToSlot.Add("emoji_flags_andorra", 108);
			// Slot 109 is the first one past 108, so it starts the second column at row 0.
			emojiToSlot.Add("emoji_flags_angola", 109);
			emojiToSlot.Add("emoji_flags_anguilla", 110);
			emojiToSlot.Add("emoji_flags_antarctica", 111);
			// Names keep the "_amp_" part exactly as stored. A caller that spells the same flag
			// another way gets no match and a null image.
			emojiToSlot.Add("emoji_flags_antigua_amp_barbuda", 112);
			emojiToSlot.Add("emoji_flags_argentina", 113);
			emojiToSlot.Add("emoji_flags_armenia", 114);
			emojiToSlot.Add("emoji_flags_aruba", 115);
			emojiToSlot.Add("emoji_flags_ascension_island", 116);
			emojiToSlot.Add("emoji_flags_australia", 117);
			emojiToSlot.Add("emoji_flags_austria", 118);
			emojiToSlot.Add("emoji_flags_azerbaijan", 119);
			emojiToSlot.Add("emoji_flags_bahamas", 120);
			emojiToSlot.Add("emoji_flags_bahrain", 121);
			emojiToSlot.Add("emoji_flags_bangladesh", 122);
			emojiToSlot.Add("emoji_flags_barbados", 123);
			emojiToSlot.Add("emoji_flags_belarus", 124);
			emojiToSlot.Add("emoji_flags_belgium", 125);
			emojiToSlot.Add("emoji_flags_belize", 126);
			emojiToSlot.Add("emoji_flags_benin", 127);
			emojiToSlot.Add("emoji_flags_bermuda", 128);
			emojiToSlot.Add("emoji_flags_bhutan", 129);
			// Non-country flags such as this one are placed by name among the country flags, not
			// grouped apart, so they take slots in the same run.
			emojiToSlot.Add("emoji_flags_black_flag", 130);
			emojiToSlot.Add("emoji_flags_bolivia", 131);
			emojiToSlot.Add("emoji_flags_bosnia_amp_herzegovina", 132);
			emojiToSlot.Add("emoji_flags_botswana", 133);
			emojiToSlot.Add("emoji_flags_bouvet_island", 134);
			emojiToSlot.Add("emoji_flags_brazil", 135);
			emojiToSlot.Add("emoji_flags_british_indian_ocean_territory", 136);
			emojiToSlot.Add("emoji_flags_british_virgin_islands", 137);
			emojiToSlot.Add("emoji_flags_brunei", 138);
			emojiToSlot.Add("emoji_flags_bulgaria", 139);
			emojiToSlot.Add("emoji_flags_burkina_faso", 140);
			emojiToSlot.Add("emoji_flags_burundi", 141);
			emojiToSlot.Add("emoji_flags_cambodia", 142);
			emojiToSlot.Add("emoji_flags_cameroon", 143);
			emojiToSlot.Add("emoji_flags_canada", 144);
			emojiToSlot.Add("emoji_flags_canary_islands", 145);
			emojiToSlot.Add("emoji_flags_cape_verde", 146);
			emojiToSlot.Add("emoji_flags_caribbean_netherlands", 147);
			emojiToSlot.Add("emoji_flags_cayman_islands", 148);
			emojiToSlot.Add("emoji_flags_central_african_republic", 149);
			emojiToSlot.Add("emoji_flags_ceuta_amp_melilla", 150);
			emojiToSlot.Add("emoji_flags_chad", 151);
			emojiToSlot.Add("emoji_flags_chequered_flag", 152);
			emojiToSlot.Add("emoji_flags_chile", 153);
			emojiToSlot.Add("emoji_flags_china", 154);
			emojiToSlot.Add("emoji_flags_christmas_island", 155);
			emojiToSlot.Add("emoji_flags_clipperton_island", 156);
			// Slot 330 is row 3 of column 3. There are no aliases: each slot has one key, and any
			// other name for the same flag returns null from GetImage.
			emojiToSlot.Add("emoji_flags_cocos_keeling_islands", 157);
			emojiToSlot.Add("emoji_flags_colombia", 158);
			emojiToSlot.Add("emoji_flags_comoros", 159);
			emojiToSlot.Add("emoji_flags_congo_brazzaville", 160);
			emojiToSlot.Add("emoji_flags_congo_kinshasa", 161);
			emojiToSlot.Add("emoji_flags_cook_islands", 162);
			emojiToSlot.Add("emoji_flags_costa_rica", 163);
			emojiToSlot.Add("emoji_flags_cote_divoire", 164);
			emojiToSlot.Add("emoji_flags_croatia", 165);
			emojiToSlot.Add("emoji_flags_crossed_flags", 166);
			emojiToSlot.Add("emoji_flags_cuba", 167);
			emojiToSlot.Add("emoji_flags_curacao", 168);
			emojiToSlot.Add("emoji_flags_cyprus", 169);
			emojiToSlot.Add("emoji_flags_czechia", 170);
			emojiToSlot.Add("emoji_flags_denmark", 171);
			emojiToSlot.Add("emoji_flags_diego_garcia", 172);
			emojiToSlot.Add("emoji_flags_djibouti", 173);
			emojiToSlot.Add("emoji_flags_dominica", 174);
			emojiToSlot.Add("emoji_flags_dominican_republic", 175);
			emojiToSlot.Add("emoji_flags_ecuador", 176);
			emojiToSlot.Add("emoji_flags_egypt", 177);
			emojiToSlot.Add("emoji_flags_el_salvador", 178);
			emojiToSlot.Add("emoji_flags_england", 179);
			emojiToSlot.Add("emoji_flags_equatorial_guinea", 180);
			emojiToSlot.Add("emoji_flags_eritrea", 181);
			emojiToSlot.Add("emoji_flags_estonia", 182);
			emojiToSlot.Add("emoji_flags_ethiopia", 183);
			emojiToSlot.Add("emoji_flags_european_union", 184);
			emojiToSlot.Add("emoji_flags_falkland_islands", 185);
			emojiToSlot.Add("emoji_flags_faroe_islands", 186);
			emojiToSlot.Add("emoji_flags_fiji", 187);
			emojiToSlot.Add("emoji_flags_finland", 188);
			emojiToSlot.Add("emoji_flags_france", 189);
			emojiToSlot.Add("emoji_flags_french_guiana", 190);
			emojiToSlot.Add("emoji_flags_french_polynesia", 191);
			emojiToSlot.Add("emoji_flags_french_southern_territories", 192);
			emojiToSlot.Add("emoji_flags_gabon", 193);
			emojiToSlot.Add("emoji_flags_gambia", 194);
			emojiToSlot.Add("emoji_flags_georgia", 195);
			emojiToSlot.Add("emoji_flags_germany", 196);
			emojiToSlot.Add("emoji_flags_ghana", 197);
			emojiToSlot.Add("emoji_flags_gibraltar", 198);
			emojiToSlot.Add("emoji_flags_greece", 199);
			emojiToSlot.Add("emoji_flags_greenland", 200);
			emojiToSlot.Add("emoji_flags_grenada", 201);
			emojiToSlot.Add("emoji_flags_guadeloupe", 202);
			emojiToSlot.Add("emoji_flags_guam", 203);
			emojiToSlot.Add("emoji_flags_guatemala", 204);
			emojiToSlot.Add("emoji_flags_guernsey", 205);
			emojiToSlot.Add("emoji_flags_guinea", 206);
			emojiToSlot.Add("emoji_flags_guinea_bissau", 207);
			emojiToSlot.Add("emoji_flags_guyana", 208);
			emojiToSlot.Add("emoji_flags_haiti", 209);
			emojiToSlot.Add("emoji_flags_heard_amp_mcdonald_islands", 210);
			emojiToSlot.Add("emoji_flags_honduras", 211);
			emojiToSlot.Add("emoji_flags_hong_kong_sar_china", 212);
			emojiToSlot.Add("emoji_flags_hungary", 213);
			emojiToSlot.Add("emoji_flags_iceland", 214);
			emojiToSlot.Add("emoji_flags_india", 215);
			emojiToSlot.Add("emoji_flags_indonesia", 216);
			emojiToSlot.Add("emoji_flags_iran", 217);
			// Slot 218 = 2 × 109, so this entry starts column 2 at row 0.
			emojiToSlot.Add("emoji_flags_iraq", 218);
			emojiToSlot.Add("emoji_flags_ireland", 219);
			emojiToSlot.Add("emoji_flags_isle_of_man", 220);
			emojiToSlot.Add("emoji_flags_israel", 221);
			emojiToSlot.Add("emoji_flags_italy", 222);
			emojiToSlot.Add("emoji_flags_jamaica", 223);
			emojiToSlot.Add("emoji_flags_japan", 224);
			emojiToSlot.Add("emoji_flags_jersey", 225);
			emojiToSlot.Add("emoji_flags_jordan", 226);
			emojiToSlot.Add("emoji_flags_kazakhstan", 227);
			emojiToSlot.Add("emoji_flags_kenya", 228);
			emojiToSlot.Add("emoji_flags_kiribati", 229);
			emojiToSlot.Add("emoji_flags_kosovo", 230);
			emojiToSlot.Add("emoji_flags_kuwait", 231);
			emojiToSlot.Add("emoji_flags_kyrgyzstan", 232);
			emojiToSlot.Add("emoji_flags_laos", 233);
			emojiToSlot.Add("emoji_flags_latvia", 234);
			emojiToSlot.Add("emoji_flags_lebanon", 235);
			emojiToSlot.Add("emoji_flags_lesotho", 236);
			emojiToSlot.Add("emoji_flags_liberia", 237);
			emojiToSlot.Add("emoji_flags_libya", 238);
			emojiToSlot.Add("emoji_flags_liechtenstein", 239);
			emojiToSlot.Add("emoji_flags_lithuania", 240);
			emojiToSlot.Add("emoji_flags_luxembourg", 241);
			emojiToSlot.Add("emoji_flags_macau_sar_china", 242);
			emojiToSlot.Add("emoji_flags_macedonia", 243);
			emojiToSlot.Add("emoji_flags_madagascar", 244);
			emojiToSlot.Add("emoji_flags_malawi", 245);
			emojiToSlot.Add("emoji_flags_malaysia", 246);
			emojiToSlot.Add("emoji_flags_maldives", 247);
			emojiToSlot.Add("emoji_flags_mali", 248);
			emojiToSlot.Add("emoji_flags_malta", 249);
			emojiToSlot.Add("emoji_flags_marshall_islands", 250);
			emojiToSlot.Add("emoji_flags_martinique", 251);
			emojiToSlot.Add("emoji_flags_mauritania", 252);
			emojiToSlot.Add("emoji_flags_mauritius", 253);
			emojiToSlot.Add("emoji_flags_mayotte", 254);
			emojiToSlot.Add("emoji_flags_mexico", 255);
			emojiToSlot.Add("emoji_flags_micronesia", 256);
			emojiToSlot.Add("emoji_flags_moldova", 257);
			emojiToSlot.Add("emoji_flags_monaco", 258);
			emojiToSlot.Add("emoji_flags_mongolia", 259);
			emojiToSlot.Add("emoji_flags_montenegro", 260);
			emojiToSlot.Add("emoji_flags_montserrat", 261);
			emojiToSlot.Add("emoji_flags_morocco", 262);
			emojiToSlot.Add("emoji_flags_mozambique", 263);
			emojiToSlot.Add("emoji_flags_myanmar_burma", 264);
			emojiToSlot.Add("emoji_flags_namibia", 265);
			emojiToSlot.Add("emoji_flags_nauru", 266);
			emojiToSlot.Add("emoji_flags_nepal", 267);
			emojiToSlot.Add("emoji_flags_netherlands", 268);
			emojiToSlot.Add("emoji_flags_new_caledonia", 269);
			emojiToSlot.Add("emoji_flags_new_zealand", 270);
			emojiToSlot.Add("emoji_flags_nicaragua", 271);
			emojiToSlot.Add("emoji_flags_niger", 272);
			emojiToSlot.Add("emoji_flags_nigeria", 273);
			emojiToSlot.Add("emoji_flags_niue", 274);
			emojiToSlot.Add("emoji_flags_norfolk_island", 275);
			emojiToSlot.Add("emoji_flags_north_korea", 276);
			emojiToSlot.Add("emoji_flags_northern_mariana_islands", 277);
			emojiToSlot.Add("emoji_flags_norway", 278);
			emojiToSlot.Add("emoji_flags_oman", 279);
			emojiToSlot.Add("emoji_flags_pakistan", 280);
			emojiToSlot.Add("emoji_flags_palau", 281);
			emojiToSlot.Add("emoji_flags_palestinian_territories", 282);
			emojiToSlot.Add("emoji_flags_panama", 283);
			emojiToSlot.Add("emoji_flags_papua_new_guinea", 284);
			emojiToSlot.Add("emoji_flags_paraguay", 285);
			emojiToSlot.Add("emoji_flags_peru", 286);
			emojiToSlot.Add("emoji_flags_philippines", 287);
			emojiToSlot.Add("emoji_flags_pirate_flag", 288);
			emojiToSlot.Add("emoji_flags_pitcairn_islands", 289);
			emojiToSlot.Add("emoji_flags_poland", 290);
			emojiToSlot.Add("emoji_flags_portugal", 291);
			emojiToSlot.Add("emoji_flags_puerto_rico", 292);
			emojiToSlot.Add("emoji_flags_qatar", 293);
			emojiToSlot.Add("emoji_flags_rainbow_flag", 294);
			emojiToSlot.Add("emoji_flags_reunion", 295);
			emojiToSlot.Add("emoji_flags_romania", 296);
			emojiToSlot.Add("emoji_flags_russia", 297);
			emojiToSlot.Add("emoji_flags_rwanda", 298);
			emojiToSlot.Add("emoji_flags_samoa", 299);
			emojiToSlot.Add("emoji_flags_san_marino", 300);
			emojiToSlot.Add("emoji_flags_sao_tome_amp_principe", 301);
			emojiToSlot.Add("emoji_flags_saudi_arabia", 302);
			emojiToSlot.Add("emoji_flags_scotland", 303);
			emojiToSlot.Add("emoji_flags_senegal", 304);
			// Slot 478 is row 42 of column 4, because 478 - 436 = 42.
			emojiToSlot.Add("emoji_flags_serbia", 305);
			emojiToSlot.Add("emoji_flags_seychelles", 306);
			emojiToSlot.Add("emoji_flags_sierra_leone", 307);
			emojiToSlot.Add("emoji_flags_singapore", 308);
			emojiToSlot.Add("emoji_flags_sint_maarten", 309);
			emojiToSlot.Add("emoji_flags_slovakia", 310);
			emojiToSlot.Add("emoji_flags_slovenia", 311);
			emojiToSlot.Add("emoji_flags_solomon_islands", 312);
			emojiToSlot.Add("emoji_flags_somalia", 313);
			emojiToSlot.Add("emoji_flags_south_africa", 314);
			emojiToSlot.Add("emoji_flags_south_georgia_amp_south_sandwich_islands", 315);
			emojiToSlot.Add("emoji_flags_south_korea", 316);
			emojiToSlot.Add("emoji_flags_south_sudan", 317);
			emojiToSlot.Add("emoji_flags_spain", 318);
			emojiToSlot.Add("emoji_flags_sri_lanka", 319);
			emojiToSlot.Add("emoji_flags_st_barthelemy", 320);
			emojiToSlot.Add("emoji_flags_st_helena", 321);
			emojiToSlot.Add("emoji_flags_st_kitts_amp_nevis", 322);
			emojiToSlot.Add("emoji_flags_st_lucia", 323);
			emojiToSlot.Add("emoji_flags_st_martin", 324);
			emojiToSlot.Add("emoji_flags_st_pierre_amp_miquelon", 325);
			emojiToSlot.Add("emoji_flags_st_vincent_amp_grenadines", 326);
			// Slot 327 = 3 × 109, so this entry starts column 3 at row 0.
			emojiToSlot.Add("emoji_flags_sudan", 327);
			emojiToSlot.Add("emoji_flags_suriname", 328);
			emojiToSlot.Add("emoji_flags_svalbard_amp_jan_mayen", 329);
			emojiToSlot.Add("emoji_flags_swaziland", 330);
			emojiToSlot.Add("emoji_flags_sweden", 331);
			emojiToSlot.Add("emoji_flags_switzerland", 332);
			emojiToSlot.Add("emoji_flags_syria", 333);
			emojiToSlot.Add("emoji_flags_taiwan", 334);
			emojiToSlot.Add("emoji_flags_tajikistan", 335);
			emojiToSlot.Add("emoji_flags_tanzania", 336);
			emojiToSlot.Add("emoji_flags_thailand", 337);
			emojiToSlot.Add("emoji_flags_timor_leste", 338);
			emojiToSlot.Add("emoji_flags_togo", 339);
			emojiToSlot.Add("emoji_flags_tokelau", 340);
			emojiToSlot.Add("emoji_flags_tonga", 341);
			emojiToSlot.Add("emoji_flags_triangular_flag", 342);
			emojiToSlot.Add("emoji_flags_trinidad_amp_tobago", 343);
			emojiToSlot.Add("emoji_flags_tristan_da_cunha", 344);
			emojiToSlot.Add("emoji_flags_tunisia", 345);
			emojiToSlot.Add("emoji_flags_turkey", 346);
			emojiToSlot.Add("emoji_flags_turkmenistan", 347);
			emojiToSlot.Add("emoji_flags_turks_amp_caicos_islands", 348);
			emojiToSlot.Add("emoji_flags_tuvalu", 349);
			emojiToSlot.Add("emoji_flags_uganda", 350);
			emojiToSlot.Add("emoji_flags_ukraine", 351);
			emojiToSlot.Add("emoji_flags_united_arab_emirates", 352);
			emojiToSlot.Add("emoji_flags_united_kingdom", 353);
			emojiToSlot.Add("emoji_flags_united_nations", 354);
			// For example, GetImage("emoji_flags_united_states.png") strips the suffix, finds 355
			// here, and cuts row 355 % 109 = 28 of column 355 / 109 = 3. With 100-pixel tiles,
			// that draws the sheet at (-300, -2,800).
			emojiToSlot.Add("emoji_flags_united_states", 355);
			emojiToSlot.Add("emoji_flags_uruguay", 356);
			emojiToSlot.Add("emoji_flags_us_outlying_islands", 357);
			emojiToSlot.Add("emoji_flags_us_virgin_islands", 358);
			emojiToSlot.Add("emoji_flags_uzbekistan", 359);
			emojiToSlot.Add("emoji_flags_vanuatu", 360);
			emojiToSlot.Add("emoji_flags_vatican_city", 361);
			emojiToSlot.Add("emoji_flags_venezuela", 362);
			emojiToSlot.Add("emoji_flags_vietnam", 363);
			emojiToSlot.Add("emoji_flags_wales", 364);
			emojiToSlot.Add("emoji_flags_wallis_amp_futuna", 365);
			emojiToSlot.Add("emoji_flags_western_sahara", 366);
			emojiToSlot.Add("emoji_flags_white_flag", 367);
			emojiToSlot.Add("emoji_flags_yemen", 368);
			emojiToSlot.Add("emoji_flags_zambia", 369);
			// Slot 370 is the last flag, at row 43 of column 3, because 370 - 327 = 43.
			emojiToSlot.Add("emoji_flags_zimbabwe", 370);
			// Food entries begin at slot 371. Since 371 - 327 = 44, this is row 44 of column 3.
			emojiToSlot.Add("emoji_food_avocado", 371);
			emojiToSlot.Add("emoji_food_baby_bottle", 372);
			emojiToSlot.Add("emoji_food_bacon", 373);
			emojiToSlot.Add("emoji_food_bagel", 374);
			emojiToSlot.Add("emoji_food_baguette_bread", 375);
			emojiToSlot.Add("emoji_food_banana", 376);
			emojiToSlot.Add("emoji_food_beer_mug", 377);
			emojiToSlot.Add("emoji_food_bento_box", 378);
			emojiToSlot.Add("emoji_food_birthday_cake", 379);
			emojiToSlot.Add("emoji_food_bottle_with_popping_cork", 380);
			emojiToSlot.Add("emoji_food_bowl_with_spoon", 381);
			emojiToSlot.Add("emoji_food_bread", 382);
			emojiToSlot.Add("emoji_food_broccoli", 383);
			emojiToSlot.Add("emoji_food_burrito", 384);
			emojiToSlot.Add("emoji_food_candy", 385);
			emojiToSlot.Add("emoji_food_carrot", 386);
			emojiToSlot.Add("emoji_food_cheese_wedge", 387);
			emojiToSlot.Add("emoji_food_cherries", 388);
			emojiToSlot.Add("emoji_food_chestnut", 389);
			emojiToSlot.Add("emoji_food_chocolate_bar", 390);
			emojiToSlot.Add("emoji_food_clinking_beer_mugs", 391);
			emojiToSlot.Add("emoji_food_clinking_glasses", 392);
			emojiToSlot.Add("emoji_food_cocktail_glass", 393);
			emojiToSlot.Add("emoji_food_coconut", 394);
			emojiToSlot.Add("emoji_food_cooked_rice", 395);
			emojiToSlot.Add("emoji_food_cookie", 396);
			emojiToSlot.Add("emoji_food_cooking", 397);
			emojiToSlot.Add("emoji_food_croissant", 398);
			emojiToSlot.Add("emoji_food_cucumber", 399);
			emojiToSlot.Add("emoji_food_cup_with_straw", 400);
			emojiToSlot.Add("emoji_food_cupcake", 401);
			emojiToSlot.Add("emoji_food_curry_rice", 402);
			emojiToSlot.Add("emoji_food_custard", 403);
			emojiToSlot.Add("emoji_food_cut_of_meat", 404);
			emojiToSlot.Add("emoji_food_dango", 405);
			emojiToSlot.Add("emoji_food_doughnut", 406);
			emojiToSlot.Add("emoji_food_dumpling", 407);
			emojiToSlot.Add("emoji_food_ear_of_corn", 408);
			emojiToSlot.Add("emoji_food_egg", 409);
			emojiToSlot.Add("emoji_food_eggplant", 410);
			emojiToSlot.Add("emoji_food_fork_and_knife_with_plate", 411);
			emojiToSlot.Add("emoji_food_french_fries", 412);
			emojiToSlot.Add("emoji_food_fried_shrimp", 413);
			emojiToSlot.Add("emoji_food_glass_of_milk", 414);
			emojiToSlot.Add("emoji_food_grapes", 415);
			emojiToSlot.Add("emoji_food_green_apple", 416);
			emojiToSlot.Add("emoji_food_green_salad", 417);
			emojiToSlot.Add("emoji_food_hamburger", 418);
			emojiToSlot.Add("emoji_food_honey_pot", 419);
			emojiToSlot.Add("emoji_food_hot_beverage", 420);
			emojiToSlot.Add("emoji_food_hot_dog", 421);
			emojiToSlot.Add("emoji_food_leafy_green", 422);
			emojiToSlot.Add("emoji_food_lemon", 423);
			emojiToSlot.Add("emoji_food_lollipop", 424);
			emojiToSlot.Add("emoji_food_pancakes", 425);
			emojiToSlot.Add("emoji_food_peach", 426);
			emojiToSlot.Add("emoji_food_pear", 427);
			emojiToSlot.Add("emoji_food_pie", 428);
			emojiToSlot.Add("emoji_food_pizza", 429);
			emojiToSlot.Add("emoji_food_pretzel", 430);
			emojiToSlot.Add("emoji_food_sandwich", 431);
			emojiToSlot.Add("emoji_food_shallow_pan_of_food", 432);
			emojiToSlot.Add("emoji_food_spaghetti", 433);
			emojiToSlot.Add("emoji_food_stuffed_flatbread", 434);
			emojiToSlot.Add("emoji_food_teacup_without_handle", 435);
			// Slot 436 = 4 × 109, so this entry starts column 4 at row 0, partway through the food
			// entries. Column boundaries do not follow category boundaries.
			emojiToSlot.Add("emoji_food_watermelon", 436);
			emojiToSlot.Add("emoji_food_wine_glass", 437);
			// Nature entries begin at slot 438, which is row 2 of column 4.
			emojiToSlot.Add("emoji_nature_baby_chick", 438);
			emojiToSlot.Add("emoji_nature_bear_face", 439);
			emojiToSlot.Add("emoji_nature_cactus", 440);
			emojiToSlot.Add("emoji_nature_cat", 441);
			emojiToSlot.Add("emoji_nature_cat_face", 442);
			emojiToSlot.Add("emoji_nature_chicken", 443);
			emojiToSlot.Add("emoji_nature_christmas_tree", 444);
			emojiToSlot.Add("emoji_nature_cloud", 445);
			emojiToSlot.Add("emoji_nature_cloud_with_lightning", 446);
			emojiToSlot.Add("emoji_nature_cloud_with_lightning_and_rain", 447);
			emojiToSlot.Add("emoji_nature_cloud_with_rain", 448);
			emojiToSlot.Add("emoji_nature_cloud_with_snow", 449);
			emojiToSlot.Add("emoji_nature_crab", 450);
			emojiToSlot.Add("emoji_nature_dog", 451);
			emojiToSlot.Add("emoji_nature_dog_face", 452);
			emojiToSlot.Add("emoji_nature_dove", 453);
			emojiToSlot.Add("emoji_nature_elephant", 454);
			emojiToSlot.Add("emoji_nature_evergreen_tree", 455);
			emojiToSlot.Add("emoji_nature_ewe", 456);
			// Slot 630 is row 85 of column 5, because 630 - 545 = 85.
			emojiToSlot.Add("emoji_nature_four_leaf_clover", 457);
			emojiToSlot.Add("emoji_nature_fox_face", 458);
			emojiToSlot.Add("emoji_nature_front_facing_baby_chick", 459);
			emojiToSlot.Add("emoji_nature_globe_showing_americas", 460);
			emojiToSlot.Add("emoji_nature_globe_showing_europe_africa", 461);
			emojiToSlot.Add("emoji_nature_hamster_face", 462);
			emojiToSlot.Add("emoji_nature_hear_no_evil_monkey", 463);
			emojiToSlot.Add("emoji_nature_herb", 464);
			emojiToSlot.Add("emoji_nature_high_voltage", 465);
			emojiToSlot.Add("emoji_nature_horse_face", 466);
			emojiToSlot.Add("emoji_nature_last_quarter_moon_face", 467);
			emojiToSlot.Add("emoji_nature_leaf_fluttering_in_wind", 468);
			emojiToSlot.Add("emoji_nature_lion_face", 469);
			emojiToSlot.Add("emoji_nature_lobster", 470);
			emojiToSlot.Add("emoji_nature_maple_leaf", 471);
			emojiToSlot.Add("emoji_nature_monkey_face", 472);
			emojiToSlot.Add("emoji_nature_panda_face", 473);
			emojiToSlot.Add("emoji_nature_rainbow", 474);
			emojiToSlot.Add("emoji_nature_sauropod", 475);
			emojiToSlot.Add("emoji_nature_seedling", 476);
			emojiToSlot.Add("emoji_nature_shark", 477);
			emojiToSlot.Add("emoji_nature_snowflake", 478);
			emojiToSlot.Add("emoji_nature_snowman", 479);
			emojiToSlot.Add("emoji_nature_snowman_without_snow", 480);
			emojiToSlot.Add("emoji_nature_spider", 481);
			emojiToSlot.Add("emoji_nature_sun_behind_large_cloud", 482);
			emojiToSlot.Add("emoji_nature_sun_behind_small_cloud", 483);
			emojiToSlot.Add("emoji_nature_sun_with_face", 484);
			emojiToSlot.Add("emoji_nature_t_rex", 485);
			// Slot 659 is row 5 of column 6, because 659 - 654 = 5.
			emojiToSlot.Add("emoji_nature_tiger", 486);
			emojiToSlot.Add("emoji_nature_tiger_face", 487);
			emojiToSlot.Add("emoji_nature_tulip", 488);
			emojiToSlot.Add("emoji_nature_water_wave", 489);
			// Objects begin at slot 490, which is row 54 of column 4, because 490 - 436 = 54.
			emojiToSlot.Add("emoji_objects_abacus", 490);
			emojiToSlot.Add("emoji_objects_balloon", 491);
			emojiToSlot.Add("emoji_objects_basket", 492);
			emojiToSlot.Add("emoji_objects_bathtub", 493);
			emojiToSlot.Add("emoji_objects_bed", 494);
			emojiToSlot.Add("emoji_objects_blue_book", 495);
			emojiToSlot.Add("emoji_objects_books", 496);
			emojiToSlot.Add("emoji_objects_broom", 497);
			emojiToSlot.Add("emoji_objects_card_index_dividers", 498);
			emojiToSlot.Add("emoji_objects_carp_streamer", 499);
			emojiToSlot.Add("emoji_objects_chart_decreasing", 500);
			emojiToSlot.Add("emoji_objects_confetti_ball", 501);
			emojiToSlot.Add("emoji_objects_couch_and_lamp", 502);
			emojiToSlot.Add("emoji_objects_crayon", 503);
			emojiToSlot.Add("emoji_objects_dna", 504);
			emojiToSlot.Add("emoji_objects_electric_plug", 505);
			emojiToSlot.Add("emoji_objects_flashlight", 506);
			emojiToSlot.Add("emoji_objects_hammer", 507);
			emojiToSlot.Add("emoji_objects_joystick", 508);
			emojiToSlot.Add("emoji_objects_key", 509);
			emojiToSlot.Add("emoji_objects_laptop_computer", 510);
			emojiToSlot.Add("emoji_objects_light_bulb", 511);
			emojiToSlot.Add("emoji_objects_memo", 512);
			emojiToSlot.Add("emoji_objects_microbe", 513);
			emojiToSlot.Add("emoji_objects_microscope", 514);
			emojiToSlot.Add("emoji_objects_mobile_phone", 515);
			emojiToSlot.Add("emoji_objects_movie_camera", 516);
			emojiToSlot.Add("emoji_objects_newspaper", 517);
			emojiToSlot.Add("emoji_objects_notebook", 518);
			emojiToSlot.Add("emoji_objects_notebook_with_decorative_cover", 519);
			emojiToSlot.Add("emoji_objects_open_mailbox_with_raised_flag", 520);
			emojiToSlot.Add("emoji_objects_optical_disk", 521);
			emojiToSlot.Add("emoji_objects_page_facing_up", 522);
			emojiToSlot.Add("emoji_objects_party_popper", 523);
			emojiToSlot.Add("emoji_objects_pen", 524);
			emojiToSlot.Add("emoji_objects_pencil", 525);
			emojiToSlot.Add("emoji_objects_pill", 526);
			// Slot 700 is row 46 of column 6, because 700 - 654 = 46.
			emojiToSlot.Add("emoji_objects_potable_water", 527);
			emojiToSlot.Add("emoji_objects_roll_of_paper", 528);
			emojiToSlot.Add("emoji_objects_rolled_up_newspaper", 529);
			emojiToSlot.Add("emoji_objects_shopping_bags", 530);
			emojiToSlot.Add("emoji_objects_shopping_cart", 531);
			emojiToSlot.Add("emoji_objects_shower", 532);
			emojiToSlot.Add("emoji_objects_soap", 533);
			emojiToSlot.Add("emoji_objects_sponge", 534);
			emojiToSlot.Add("emoji_objects_squeeze_bottle", 535);
			emojiToSlot.Add("emoji_objects_studio_microphone", 536);
			emojiToSlot.Add("emoji_objects_teddy_bear", 537);
			emojiToSlot.Add("emoji_objects_timer_clock", 538);
			emojiToSlot.Add("emoji_objects_toilet", 539);
			emojiToSlot.Add("emoji_objects_triangular_ruler", 540);
			emojiToSlot.Add("emoji_objects_video_camera", 541);
			emojiToSlot.Add("emoji_objects_wastebasket", 542);
			emojiToSlot.Add("emoji_objects_wrapped_gift", 543);
			// Slot 544 is row 108, the bottom of column 4. The people entries that begin here
			// continue at the top of column 5.
			emojiToSlot.Add("emoji_people_alien", 544);
			// Slot 545 = 5 × 109, so this entry starts column 5 at row 0.
			emojiToSlot.Add("emoji_people_angry_face", 545);
			emojiToSlot.Add("emoji_people_angry_face_with_horns", 546);
			emojiToSlot.Add("emoji_people_anguished_face", 547);
			emojiToSlot.Add("emoji_people_anxious_face_with_sweat", 548);
			emojiToSlot.Add("emoji_people_astonished_face", 549);
			emojiToSlot.Add("emoji_people_baby", 550);
			emojiToSlot.Add("emoji_people_baby_angel", 551);
			emojiToSlot.Add("emoji_people_beaming_face_with_smiling_eyes", 552);
			emojiToSlot.Add("emoji_people_bikini", 553);
			emojiToSlot.Add("emoji_people_billed_cap", 554);
			emojiToSlot.Add("emoji_people_brain", 555);
			emojiToSlot.Add("emoji_people_call_me_hand", 556);
			emojiToSlot.Add("emoji_people_child", 557);
			emojiToSlot.Add("emoji_people_closed_umbrella", 558);
			emojiToSlot.Add("emoji_people_clown_face", 559);
			emojiToSlot.Add("emoji_people_coat", 560);
			emojiToSlot.Add("emoji_people_couple_with_heart", 561);
			emojiToSlot.Add("emoji_people_couple_with_heart_man_man", 562);
			emojiToSlot.Add("emoji_people_couple_with_heart_woman_man", 563);
			emojiToSlot.Add("emoji_people_couple_with_heart_woman_woman", 564);
			emojiToSlot.Add("emoji_people_crown", 565);
			emojiToSlot.Add("emoji_people_crying_face", 566);
			emojiToSlot.Add("emoji_people_disappointed_face", 567);
			emojiToSlot.Add("emoji_people_dizzy_face", 568);
			emojiToSlot.Add("emoji_people_downcast_face_with_sweat", 569);
			emojiToSlot.Add("emoji_people_dress", 570);
			emojiToSlot.Add("emoji_people_drooling_face", 571);
			emojiToSlot.Add("emoji_people_ear", 572);
			emojiToSlot.Add("emoji_people_exploding_head", 573);
			emojiToSlot.Add("emoji_people_expressionless_face", 574);
			emojiToSlot.Add("emoji_people_eye", 575);
			emojiToSlot.Add("emoji_people_eyes", 576);
			// Slot 750 is row 96 of column 6, because 750 - 654 = 96. With 100-pixel tiles, this
			// draws the sheet at (-600, -9,600).
			emojiToSlot.Add("emoji_people_face_blowing_a_kiss", 577);
			emojiToSlot.Add("emoji_people_face_savoring_food", 578);
			emojiToSlot.Add("emoji_people_face_screaming_in_fear", 579);
			emojiToSlot.Add("emoji_people_face_vomiting", 580);
			emojiToSlot.Add("emoji_people_face_with_hand_over_mouth", 581);
			emojiToSlot.Add("emoji_people_face_with_head_bandage", 582);
			emojiToSlot.Add("emoji_people_face_with_medical_mask", 583);
			emojiToSlot.Add("emoji_people_face_with_monocle", 584);
			emojiToSlot.Add("emoji_people_face_with_open_mouth", 585);
			emojiToSlot.Add("emoji_people_face_with_raised_eyebrow", 586);
			emojiToSlot.Add("emoji_people_face_with_rolling_eyes", 587);
			emojiToSlot.Add("emoji_people_face_with_steam_from_nose", 588);
			emojiToSlot.Add("emoji_people_face_with_symbols_on_mouth", 589);
			emojiToSlot.Add("emoji_people_face_with_tears_of_joy", 590);
			emojiToSlot.Add("emoji_people_face_with_thermometer", 591);
			emojiToSlot.Add("emoji_people_face_with_tongue", 592);
			emojiToSlot.Add("emoji_people_face_without_mouth", 593);
			emojiToSlot.Add("emoji_people_fearful_face", 594);
			emojiToSlot.Add("emoji_people_flexed_biceps", 595);
			emojiToSlot.Add("emoji_people_flushed_face", 596);
			emojiToSlot.Add("emoji_people_folded_hands", 597);
			emojiToSlot.Add("emoji_people_foot", 598);
			emojiToSlot.Add("emoji_people_frowning_face", 599);
			emojiToSlot.Add("emoji_people_frowning_face_with_open_mouth", 600);
			emojiToSlot.Add("emoji_people_girl", 601);
			emojiToSlot.Add("emoji_people_glasses", 602);
			emojiToSlot.Add("emoji_people_gloves", 603);
			emojiToSlot.Add("emoji_people_goggles", 604);
			emojiToSlot.Add("emoji_people_graduation_cap", 605);
			emojiToSlot.Add("emoji_people_grimacing_face", 606);
			emojiToSlot.Add("emoji_people_grinning_face", 607);
			emojiToSlot.Add("emoji_people_grinning_face_with_big_eyes", 608);
			emojiToSlot.Add("emoji_people_grinning_face_with_smiling_eyes", 609);
			emojiToSlot.Add("emoji_people_grinning_face_with_sweat", 610);
			emojiToSlot.Add("emoji_people_grinning_squinting_face", 611);
			emojiToSlot.Add("emoji_people_handbag", 612);
			emojiToSlot.Add("emoji_people_high_heeled_shoe", 613);
			emojiToSlot.Add("emoji_people_hiking_boot", 614);
			emojiToSlot.Add("emoji_people_hot_face", 615);
			emojiToSlot.Add("emoji_people_hugging_face", 616);
			emojiToSlot.Add("emoji_people_hushed_face", 617);
			emojiToSlot.Add("emoji_people_jack_o_lantern", 618);
			emojiToSlot.Add("emoji_people_jeans", 619);
			emojiToSlot.Add("emoji_people_kimono", 620);
			emojiToSlot.Add("emoji_people_kissing_face_with_closed_eyes", 621);
			emojiToSlot.Add("emoji_people_lab_coat", 622);
			emojiToSlot.Add("emoji_people_leg", 623);
			emojiToSlot.Add("emoji_people_lipstick", 624);
			emojiToSlot.Add("emoji_people_loudly_crying_face", 625);
			emojiToSlot.Add("emoji_people_luggage", 626);
			emojiToSlot.Add("emoji_people_lying_face", 627);
			// Some people entries come in man_, person_ and woman_ forms and some in only one
			// form. Only the forms listed here get a tile, and any other form returns null from
			// GetImage.
			emojiToSlot.Add("emoji_people_man_curly_haired", 628);
			emojiToSlot.Add("emoji_people_man_getting_haircut", 629);
			emojiToSlot.Add("emoji_people_man_teacher", 630);
			emojiToSlot.Add("emoji_people_mans_shoe", 631);
			emojiToSlot.Add("emoji_people_mouth", 632);
			emojiToSlot.Add("emoji_people_mrs_claus", 633);
			emojiToSlot.Add("emoji_people_necktie", 634);
			emojiToSlot.Add("emoji_people_nose", 635);
			emojiToSlot.Add("emoji_people_partying_face", 636);
			emojiToSlot.Add("emoji_people_person_getting_haircut", 637);
			emojiToSlot.Add("emoji_people_person_running", 638);
			emojiToSlot.Add("emoji_people_pile_of_poo", 639);
			emojiToSlot.Add("emoji_people_police_officer", 640);
			emojiToSlot.Add("emoji_people_prince", 641);
			emojiToSlot.Add("emoji_people_princess", 642);
			emojiToSlot.Add("emoji_people_purse", 643);
			emojiToSlot.Add("emoji_people_raised_back_of_hand", 644);
			emojiToSlot.Add("emoji_people_raised_fist", 645);
			emojiToSlot.Add("emoji_people_raised_hand", 646);
			emojiToSlot.Add("emoji_people_raising_hands", 647);
			emojiToSlot.Add("emoji_people_relieved_face", 648);
			emojiToSlot.Add("emoji_people_ring", 649);
			emojiToSlot.Add("emoji_people_rolling_on_the_floor_laughing", 650);
			emojiToSlot.Add("emoji_people_running_shoe", 651);
			emojiToSlot.Add("emoji_people_sad_but_relieved_face", 652);
			emojiToSlot.Add("emoji_people_santa_claus", 653);
			// Slot 654 = 6 × 109, so this entry starts column 6, the last column, at row 0.
			emojiToSlot.Add("emoji_people_scarf", 654);
			emojiToSlot.Add("emoji_people_school_backpack", 655);
			emojiToSlot.Add("emoji_people_shushing_face", 656);
			emojiToSlot.Add("emoji_people_sleeping_face", 657);
			emojiToSlot.Add("emoji_people_sleepy_face", 658);
			emojiToSlot.Add("emoji_people_slightly_frowning_face", 659);
			emojiToSlot.Add("emoji_people_slightly_smiling_face", 660);
			emojiToSlot.Add("emoji_people_smiling_face", 661);
			emojiToSlot.Add("emoji_people_smiling_face_with_heart_eyes", 662);
			emojiToSlot.Add("emoji_people_smiling_face_with_sunglasses", 663);
			emojiToSlot.Add("emoji_people_smirking_face", 664);
			emojiToSlot.Add("emoji_people_sneezing_face", 665);
			emojiToSlot.Add("emoji_people_socks", 666);
			emojiToSlot.Add("emoji_people_squinting_face_with_tongue", 667);
			emojiToSlot.Add("emoji_people_sunglasses", 668);
			emojiToSlot.Add("emoji_people_superhero", 669);
			emojiToSlot.Add("emoji_people_supervillain", 670);
			emojiToSlot.Add("emoji_people_t_shirt", 671);
			emojiToSlot.Add("emoji_people_thinking_face", 672);
			emojiToSlot.Add("emoji_people_tired_face", 673);
			emojiToSlot.Add("emoji_people_tongue", 674);
			emojiToSlot.Add("emoji_people_tooth", 675);
			emojiToSlot.Add("emoji_people_top_hat", 676);
			emojiToSlot.Add("emoji_people_unamused_face", 677);
			emojiToSlot.Add("emoji_people_upside_down_face", 678);
			emojiToSlot.Add("emoji_people_weary_face", 679);
			emojiToSlot.Add("emoji_people_winking_face", 680);
			emojiToSlot.Add("emoji_people_winking_face_with_tongue", 681);
			emojiToSlot.Add("emoji_people_woman_cook", 682);
			emojiToSlot.Add("emoji_people_woman_curly_haired", 683);
			emojiToSlot.Add("emoji_people_woman_factory_worker", 684);
			emojiToSlot.Add("emoji_people_woman_firefighter", 685);
			emojiToSlot.Add("emoji_people_woman_superhero", 686);
			emojiToSlot.Add("emoji_people_woman_supervillain", 687);
			emojiToSlot.Add("emoji_people_womans_boot", 688);
			emojiToSlot.Add("emoji_people_womans_clothes", 689);
			emojiToSlot.Add("emoji_people_womans_flat_shoe", 690);
			emojiToSlot.Add("emoji_people_womans_hat", 691);
			emojiToSlot.Add("emoji_people_womans_sandal", 692);
			emojiToSlot.Add("emoji_people_woozy_face", 693);
			emojiToSlot.Add("emoji_people_worried_face", 694);
			emojiToSlot.Add("emoji_people_zany_face", 695);
			emojiToSlot.Add("emoji_people_zipper_mouth_face", 696);
			// Symbol entries begin at slot 697, which is row 43 of column 6, because 697 - 654 =
			// 43.
			emojiToSlot.Add("emoji_symbols_beating_heart", 697);
			emojiToSlot.Add("emoji_symbols_club_suit", 698);
			emojiToSlot.Add("emoji_symbols_diamond_suit", 699);
			emojiToSlot.Add("emoji_symbols_heart_suit", 700);
			emojiToSlot.Add("emoji_symbols_heavy_division_sign", 701);
			emojiToSlot.Add("emoji_symbols_heavy_minus_sign", 702);
			emojiToSlot.Add("emoji_symbols_heavy_multiplication_x", 703);
			emojiToSlot.Add("emoji_symbols_heavy_plus_sign", 704);
			emojiToSlot.Add("emoji_symbols_medical_symbol", 705);
			emojiToSlot.Add("emoji_symbols_spade_suit", 706);
			emojiToSlot.Add("emoji_symbols_speech_balloon", 707);
			emojiToSlot.Add("emoji_symbols_zzz", 708);
			// Travel entries begin at slot 709, which is row 55 of column 6. They run to the last
			// slot of the sheet.
			emojiToSlot.Add("emoji_travel_airplane", 709);
			emojiToSlot.Add("emoji_travel_airplane_departure", 710);
			emojiToSlot.Add("emoji_travel_ambulance", 711);
			emojiToSlot.Add("emoji_travel_articulated_lorry", 712);
			emojiToSlot.Add("emoji_travel_automobile", 713);
			emojiToSlot.Add("emoji_travel_bank", 714);
			emojiToSlot.Add("emoji_travel_bicycle", 715);
			emojiToSlot.Add("emoji_travel_bullet_train", 716);
			emojiToSlot.Add("emoji_travel_bus", 717);
			emojiToSlot.Add("emoji_travel_camping", 718);
			emojiToSlot.Add("emoji_travel_canoe", 719);
			emojiToSlot.Add("emoji_travel_church", 720);
			emojiToSlot.Add("emoji_travel_cityscape", 721);
			emojiToSlot.Add("emoji_travel_desert_island", 722);
			emojiToSlot.Add("emoji_travel_ferris_wheel", 723);
			emojiToSlot.Add("emoji_travel_ferry", 724);
			emojiToSlot.Add("emoji_travel_fire_engine", 725);
			emojiToSlot.Add("emoji_travel_helicopter", 726);
			emojiToSlot.Add("emoji_travel_hospital", 727);
			emojiToSlot.Add("emoji_travel_hotel", 728);
			emojiToSlot.Add("emoji_travel_house_with_garden", 729);
			emojiToSlot.Add("emoji_travel_kaaba", 730);
			emojiToSlot.Add("emoji_travel_kick_scooter", 731);
			emojiToSlot.Add("emoji_travel_milky_way", 732);
			emojiToSlot.Add("emoji_travel_minibus", 733);
			emojiToSlot.Add("emoji_travel_moai", 734);
			emojiToSlot.Add("emoji_travel_mosque", 735);
			emojiToSlot.Add("emoji_travel_motor_scooter", 736);
			emojiToSlot.Add("emoji_travel_motorcycle", 737);
			emojiToSlot.Add("emoji_travel_mountain", 738);
			emojiToSlot.Add("emoji_travel_national_park", 739);
			emojiToSlot.Add("emoji_travel_oncoming_taxi", 740);
			emojiToSlot.Add("emoji_travel_passenger_ship", 741);
			emojiToSlot.Add("emoji_travel_post_office", 742);
			emojiToSlot.Add("emoji_travel_racing_car", 743);
			emojiToSlot.Add("emoji_travel_rocket", 744);
			emojiToSlot.Add("emoji_travel_roller_coaster", 745);
			emojiToSlot.Add("emoji_travel_sailboat", 746);
			emojiToSlot.Add("emoji_travel_satellite", 747);
			emojiToSlot.Add("emoji_travel_school", 748);
			emojiToSlot.Add("emoji_travel_shinto_shrine", 749);
			emojiToSlot.Add("emoji_travel_ship", 750);
			emojiToSlot.Add("emoji_travel_small_airplane", 751);
			emojiToSlot.Add("emoji_travel_speedboat", 752);
			emojiToSlot.Add("emoji_travel_sport_utility_vehicle", 753);
			emojiToSlot.Add("emoji_travel_stadium", 754);
			emojiToSlot.Add("emoji_travel_statue_of_liberty", 755);
			emojiToSlot.Add("emoji_travel_sunrise_over_mountains", 756);
			emojiToSlot.Add("emoji_travel_synagogue", 757);
			emojiToSlot.Add("emoji_travel_taxi", 758);
			emojiToSlot.Add("emoji_travel_tokyo_tower", 759);
			emojiToSlot.Add("emoji_travel_tram_car", 760);
			// Slot 761 is row 107 of column 6, one tile above the bottom-right corner.
			emojiToSlot.Add("emoji_travel_umbrella_on_ground", 761);
			// Slot 762 is the last tile: row 108 of column 6, the bottom-right corner of the 7 ×
			// 109 sheet.
			emojiToSlot.Add("emoji_travel_world_map", 762);
        }
    }
}
