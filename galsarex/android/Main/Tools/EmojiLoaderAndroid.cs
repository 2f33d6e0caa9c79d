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
        private int spriteSheetRows = 109;
        /// <summary>
        /// Maps an emoji name without ".png" to its slot in the sheet, counted from 0. It stays
        /// null until EnsureDictSetup runs.
        /// </summary>
        private Dictionary<string, int> emojiToRow;
        /// <summary>
        /// This decoded sheet is shared by every GetImage call and is never recycled here. Each
        /// cut-out emoji is a new bitmap drawn from it.
        /// </summary>
        private Bitmap spriteBitmap;
        /// <summary>
        /// Counts GetEmoji calls; it is used only for the log line.
        /// </summary>
        int count = 0;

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
            return emojiToRow.ContainsKey(filename);
        }

        /// <summary>
        /// Starts decoding the sheet and building the lookup on a worker thread and returns at
        /// once. Nothing waits for it. GetImage and FileExists repeat the same null checks, so they
        /// still work if this has not finished or was never called.
        /// </summary>
        public override void Prepare()
        {
            Task.Run(() =>
            {
                if (spriteBitmap == null)
                {
                    // Decoding the full sheet is the slow step that this method moves off the
                    // calling thread.
                    spriteBitmap = BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Resource.Drawable.emoji_spritesheet_7_109);
                }

                EnsureDictSetup();
            });
        }

        /// <summary>
        /// Returns the emoji's square tile as an ImageSource, or null when the name has no slot.
        /// The first call decodes the sheet itself if Prepare has not already done so.
        /// </summary>
        public override ImageSource GetImage(string filename)
        {
            if (spriteBitmap == null)
            {
                // This is the same decode as in Prepare. Here it runs on the caller's thread if
                // the sheet is not loaded yet.
                spriteBitmap = BitmapFactory.DecodeResource(Android.App.Application.Context.Resources, Resource.Drawable.emoji_spritesheet_7_109);
            }

            EnsureDictSetup();

            // Strip ".png" in case it is part of the emoji.
            if (filename.EndsWith(".png"))
                filename = filename.Substring(0, filename.Length - 4);

            Console.WriteLine("filename is " + filename);

            // An unknown name gives a logged warning and a null result instead of an exception.
            if (!emojiToRow.ContainsKey(filename))
            {
                Console.WriteLine("FileCheckerAndroid - >> WARNING << - SpriteSheet does not contain image for emoji with filename " + filename);
                return null;
            }

            int emojiIndex = emojiToRow[filename];

            // The sheet is filled column by column, 109 slots per column, so the remainder gives
            // the row and the quotient gives the column. For example, slot 110 gives row 110 % 109
            // = 1 and column 110 / 109 = 1, and slot 762 gives row 108 and column 6.
            int x = emojiIndex % spriteSheetRows;
            int y = emojiIndex / spriteSheetRows;

            // The arguments are passed in (column, row) order to match the GetEmoji signature, so
            // y goes first here.
            var emoji = GetEmoji(spriteBitmap, y, x);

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
            var emojiWidth = (int) (bitmap.Width / spriteSheetColumns);
            Console.WriteLine("Showing image for count " + count);
            count++;
            Bitmap emojiBitmap = Bitmap.CreateBitmap(emojiWidth, emojiWidth, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(emojiBitmap);

            // Drawing the whole sheet at negative offsets moves the wanted tile to (0,0). The
            // canvas is exactly one tile in size, so everything else is clipped away. For example,
            // column 1 and row 1 with 100-pixel tiles draw the sheet at (-100, -100).
            int left = -column * emojiWidth;
            int top = -row * emojiWidth;

            canvas.DrawBitmap(bitmap, left, top, null);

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
            if (emojiToRow != null) return;
            emojiToRow = new Dictionary<string, int>();
            // Slot 0 is the top-left tile: row 0, column 0.
            emojiToRow.Add("emoji__alt_pistol", 0);
			emojiToRow.Add("emoji_activity_1st_place_medal", 1);
			emojiToRow.Add("emoji_activity_american_football", 2);
			emojiToRow.Add("emoji_activity_artist_palette", 3);
			emojiToRow.Add("emoji_activity_badminton", 4);
			emojiToRow.Add("emoji_activity_baseball", 5);
			emojiToRow.Add("emoji_activity_basketball", 6);
			emojiToRow.Add("emoji_activity_bow_and_arrow", 7);
			emojiToRow.Add("emoji_activity_bowling", 8);
			emojiToRow.Add("emoji_activity_boxing_glove", 9);
			emojiToRow.Add("emoji_activity_chess_pawn", 10);
			emojiToRow.Add("emoji_activity_circus_tent", 11);
			emojiToRow.Add("emoji_activity_clapper_board", 12);
			emojiToRow.Add("emoji_activity_cricket_game", 13);
			emojiToRow.Add("emoji_activity_curling_stone", 14);
			emojiToRow.Add("emoji_activity_direct_hit", 15);
			emojiToRow.Add("emoji_activity_drum", 16);
			emojiToRow.Add("emoji_activity_field_hockey", 17);
			emojiToRow.Add("emoji_activity_fishing_pole", 18);
			emojiToRow.Add("emoji_activity_flag_in_hole", 19);
			emojiToRow.Add("emoji_activity_game_die", 20);
			emojiToRow.Add("emoji_activity_goal_net", 21);
			emojiToRow.Add("emoji_activity_guitar", 22);
			emojiToRow.Add("emoji_activity_headphone", 23);
			emojiToRow.Add("emoji_activity_horse_racing", 24);
			emojiToRow.Add("emoji_activity_ice_hockey", 25);
			emojiToRow.Add("emoji_activity_ice_skate", 26);
			emojiToRow.Add("emoji_activity_jigsaw", 27);
			emojiToRow.Add("emoji_activity_lacrosse", 28);
			emojiToRow.Add("emoji_activity_man_biking", 29);
			emojiToRow.Add("emoji_activity_man_bouncing_ball", 30);
			emojiToRow.Add("emoji_activity_man_cartwheeling", 31);
			emojiToRow.Add("emoji_activity_man_climbing", 32);
			emojiToRow.Add("emoji_activity_man_golfing", 33);
			emojiToRow.Add("emoji_activity_man_in_lotus_position", 34);
			emojiToRow.Add("emoji_activity_man_juggling", 35);
			emojiToRow.Add("emoji_activity_man_lifting_weights", 36);
			emojiToRow.Add("emoji_activity_man_mountain_biking", 37);
			emojiToRow.Add("emoji_activity_man_playing_handball", 38);
			emojiToRow.Add("emoji_activity_man_playing_water_polo", 39);
			emojiToRow.Add("emoji_activity_man_rowing_boat", 40);
			emojiToRow.Add("emoji_activity_man_surfing", 41);
			emojiToRow.Add("emoji_activity_man_swimming", 42);
			emojiToRow.Add("emoji_activity_martial_arts_uniform", 43);
			emojiToRow.Add("emoji_activity_men_wrestling", 44);
			emojiToRow.Add("emoji_activity_microphone", 45);
			emojiToRow.Add("emoji_activity_military_medal", 46);
			emojiToRow.Add("emoji_activity_musical_keyboard", 47);
			emojiToRow.Add("emoji_activity_musical_score", 48);
			emojiToRow.Add("emoji_activity_people_wrestling", 49);
			emojiToRow.Add("emoji_activity_performing_arts", 50);
			emojiToRow.Add("emoji_activity_person_biking", 51);
			emojiToRow.Add("emoji_activity_person_bouncing_ball", 52);
			emojiToRow.Add("emoji_activity_person_cartwheeling", 53);
			emojiToRow.Add("emoji_activity_person_climbing", 54);
			emojiToRow.Add("emoji_activity_person_in_lotus_position", 55);
			emojiToRow.Add("emoji_activity_person_juggling", 56);
			emojiToRow.Add("emoji_activity_person_lifting_weights", 57);
			emojiToRow.Add("emoji_activity_person_mountain_biking", 58);
			emojiToRow.Add("emoji_activity_person_playing_handball", 59);
			emojiToRow.Add("emoji_activity_person_playing_water_polo", 60);
			emojiToRow.Add("emoji_activity_person_rowing_boat", 61);
			emojiToRow.Add("emoji_activity_person_surfing", 62);
			emojiToRow.Add("emoji_activity_person_swimming", 63);
			emojiToRow.Add("emoji_activity_ping_pong", 64);
			emojiToRow.Add("emoji_activity_pool_8_ball", 65);
			emojiToRow.Add("emoji_activity_reminder_ribbon", 66);
			emojiToRow.Add("emoji_activity_rosette", 67);
			emojiToRow.Add("emoji_activity_rugby_football", 68);
			emojiToRow.Add("emoji_activity_running_shirt", 69);
			emojiToRow.Add("emoji_activity_saxophone", 70);
			emojiToRow.Add("emoji_activity_skateboard", 71);
			emojiToRow.Add("emoji_activity_skier", 72);
			emojiToRow.Add("emoji_activity_skis", 73);
			emojiToRow.Add("emoji_activity_sled", 74);
			emojiToRow.Add("emoji_activity_slot_machine", 75);
			emojiToRow.Add("emoji_activity_snowboarder", 76);
			emojiToRow.Add("emoji_activity_soccer_ball", 77);
			emojiToRow.Add("emoji_activity_softball", 78);
			emojiToRow.Add("emoji_activity_sports_medal", 79);
			emojiToRow.Add("emoji_activity_tennis", 80);
			emojiToRow.Add("emoji_activity_trophy", 81);
			emojiToRow.Add("emoji_activity_trumpet", 82);
			emojiToRow.Add("emoji_activity_video_game", 83);
			emojiToRow.Add("emoji_activity_violin", 84);
			emojiToRow.Add("emoji_activity_volleyball", 85);
			emojiToRow.Add("emoji_activity_woman_biking", 86);
			emojiToRow.Add("emoji_activity_woman_bouncing_ball", 87);
			emojiToRow.Add("emoji_activity_woman_cartwheeling", 88);
			emojiToRow.Add("emoji_activity_woman_climbing", 89);
			emojiToRow.Add("emoji_activity_woman_golfing", 90);
			emojiToRow.Add("emoji_activity_woman_in_lotus_position", 91);
			emojiToRow.Add("emoji_activity_woman_juggling", 92);
			emojiToRow.Add("emoji_activity_woman_lifting_weights", 93);
			emojiToRow.Add("emoji_activity_woman_mountain_biking", 94);
			emojiToRow.Add("emoji_activity_woman_playing_handball", 95);
			emojiToRow.Add("emoji_activity_woman_playing_water_polo", 96);
			emojiToRow.Add("emoji_activity_woman_rowing_boat", 97);
			emojiToRow.Add("emoji_activity_woman_surfing", 98);
			emojiToRow.Add("emoji_activity_woman_swimming", 99);
			emojiToRow.Add("emoji_activity_women_wrestling", 100);
			emojiToRow.Add("emoji_diversity_man_health_worker_light_skin_tone", 101);
			emojiToRow.Add("emoji_diversity_writing_hand_light_skin_tone", 102);
			emojiToRow.Add("emoji_flags_afghanistan", 103);
			emojiToRow.Add("emoji_flags_aland_islands", 104);
			emojiToRow.Add("emoji_flags_albania", 105);
			emojiToRow.Add("emoji_flags_algeria", 106);
			emojiToRow.Add("emoji_flags_american_samoa", 107);
			emojiToRow.Add("emoji_flags_andorra", 108);
			// Slot 109 is the first one past 108, so it starts the second column at row 0.
			emojiToRow.Add("emoji_flags_angola", 109);
			emojiToRow.Add("emoji_flags_anguilla", 110);
			emojiToRow.Add("emoji_flags_antarctica", 111);
			emojiToRow.Add("emoji_flags_antigua_amp_barbuda", 112);
			emojiToRow.Add("emoji_flags_argentina", 113);
			emojiToRow.Add("emoji_flags_armenia", 114);
			emojiToRow.Add("emoji_flags_aruba", 115);
			emojiToRow.Add("emoji_flags_ascension_island", 116);
			emojiToRow.Add("emoji_flags_australia", 117);
			emojiToRow.Add("emoji_flags_austria", 118);
			emojiToRow.Add("emoji_flags_azerbaijan", 119);
			emojiToRow.Add("emoji_flags_bahamas", 120);
			emojiToRow.Add("emoji_flags_bahrain", 121);
			emojiToRow.Add("emoji_flags_bangladesh", 122);
			emojiToRow.Add("emoji_flags_barbados", 123);
			emojiToRow.Add("emoji_flags_belarus", 124);
			emojiToRow.Add("emoji_flags_belgium", 125);
			emojiToRow.Add("emoji_flags_belize", 126);
			emojiToRow.Add("emoji_flags_benin", 127);
			emojiToRow.Add("emoji_flags_bermuda", 128);
			emojiToRow.Add("emoji_flags_bhutan", 129);
			emojiToRow.Add("emoji_flags_black_flag", 130);
			emojiToRow.Add("emoji_flags_bolivia", 131);
			emojiToRow.Add("emoji_flags_bosnia_amp_herzegovina", 132);
			emojiToRow.Add("emoji_flags_botswana", 133);
			emojiToRow.Add("emoji_flags_bouvet_island", 134);
			emojiToRow.Add("emoji_flags_brazil", 135);
			emojiToRow.Add("emoji_flags_british_indian_ocean_territory", 136);
			emojiToRow.Add("emoji_flags_british_virgin_islands", 137);
			emojiToRow.Add("emoji_flags_brunei", 138);
			emojiToRow.Add("emoji_flags_bulgaria", 139);
			emojiToRow.Add("emoji_flags_burkina_faso", 140);
			emojiToRow.Add("emoji_flags_burundi", 141);
			emojiToRow.Add("emoji_flags_cambodia", 142);
			emojiToRow.Add("emoji_flags_cameroon", 143);
			emojiToRow.Add("emoji_flags_canada", 144);
			emojiToRow.Add("emoji_flags_canary_islands", 145);
			emojiToRow.Add("emoji_flags_cape_verde", 146);
			emojiToRow.Add("emoji_flags_caribbean_netherlands", 147);
			emojiToRow.Add("emoji_flags_cayman_islands", 148);
			emojiToRow.Add("emoji_flags_central_african_republic", 149);
			emojiToRow.Add("emoji_flags_ceuta_amp_melilla", 150);
			emojiToRow.Add("emoji_flags_chad", 151);
			emojiToRow.Add("emoji_flags_chequered_flag", 152);
			emojiToRow.Add("emoji_flags_chile", 153);
			emojiToRow.Add("emoji_flags_china", 154);
			emojiToRow.Add("emoji_flags_christmas_island", 155);
			emojiToRow.Add("emoji_flags_clipperton_island", 156);
			emojiToRow.Add("emoji_flags_cocos_keeling_islands", 157);
			emojiToRow.Add("emoji_flags_colombia", 158);
			emojiToRow.Add("emoji_flags_comoros", 159);
			emojiToRow.Add("emoji_flags_congo_brazzaville", 160);
			emojiToRow.Add("emoji_flags_congo_kinshasa", 161);
			emojiToRow.Add("emoji_flags_cook_islands", 162);
			emojiToRow.Add("emoji_flags_costa_rica", 163);
			emojiToRow.Add("emoji_flags_cote_divoire", 164);
			emojiToRow.Add("emoji_flags_croatia", 165);
			emojiToRow.Add("emoji_flags_crossed_flags", 166);
			emojiToRow.Add("emoji_flags_cuba", 167);
			emojiToRow.Add("emoji_flags_curacao", 168);
			emojiToRow.Add("emoji_flags_cyprus", 169);
			emojiToRow.Add("emoji_flags_czechia", 170);
			emojiToRow.Add("emoji_flags_denmark", 171);
			emojiToRow.Add("emoji_flags_diego_garcia", 172);
			emojiToRow.Add("emoji_flags_djibouti", 173);
			emojiToRow.Add("emoji_flags_dominica", 174);
			emojiToRow.Add("emoji_flags_dominican_republic", 175);
			emojiToRow.Add("emoji_flags_ecuador", 176);
			emojiToRow.Add("emoji_flags_egypt", 177);
			emojiToRow.Add("emoji_flags_el_salvador", 178);
			emojiToRow.Add("emoji_flags_england", 179);
			emojiToRow.Add("emoji_flags_equatorial_guinea", 180);
			emojiToRow.Add("emoji_flags_eritrea", 181);
			emojiToRow.Add("emoji_flags_estonia", 182);
			emojiToRow.Add("emoji_flags_ethiopia", 183);
			emojiToRow.Add("emoji_flags_european_union", 184);
			emojiToRow.Add("emoji_flags_falkland_islands", 185);
			emojiToRow.Add("emoji_flags_faroe_islands", 186);
			emojiToRow.Add("emoji_flags_fiji", 187);
			emojiToRow.Add("emoji_flags_finland", 188);
			emojiToRow.Add("emoji_flags_france", 189);
			emojiToRow.Add("emoji_flags_french_guiana", 190);
			emojiToRow.Add("emoji_flags_french_polynesia", 191);
			emojiToRow.Add("emoji_flags_french_southern_territories", 192);
			emojiToRow.Add("emoji_flags_gabon", 193);
			emojiToRow.Add("emoji_flags_gambia", 194);
			emojiToRow.Add("emoji_flags_georgia", 195);
			emojiToRow.Add("emoji_flags_germany", 196);
			emojiToRow.Add("emoji_flags_ghana", 197);
			emojiToRow.Add("emoji_flags_gibraltar", 198);
			emojiToRow.Add("emoji_flags_greece", 199);
			emojiToRow.Add("emoji_flags_greenland", 200);
			emojiToRow.Add("emoji_flags_grenada", 201);
			emojiToRow.Add("emoji_flags_guadeloupe", 202);
			emojiToRow.Add("emoji_flags_guam", 203);
			emojiToRow.Add("emoji_flags_guatemala", 204);
			emojiToRow.Add("emoji_flags_guernsey", 205);
			emojiToRow.Add("emoji_flags_guinea", 206);
			emojiToRow.Add("emoji_flags_guinea_bissau", 207);
			emojiToRow.Add("emoji_flags_guyana", 208);
			emojiToRow.Add("emoji_flags_haiti", 209);
			emojiToRow.Add("emoji_flags_heard_amp_mcdonald_islands", 210);
			emojiToRow.Add("emoji_flags_honduras", 211);
			emojiToRow.Add("emoji_flags_hong_kong_sar_china", 212);
			emojiToRow.Add("emoji_flags_hungary", 213);
			emojiToRow.Add("emoji_flags_iceland", 214);
			emojiToRow.Add("emoji_flags_india", 215);
			emojiToRow.Add("emoji_flags_indonesia", 216);
			emojiToRow.Add("emoji_flags_iran", 217);
			emojiToRow.Add("emoji_flags_iraq", 218);
			emojiToRow.Add("emoji_flags_ireland", 219);
			emojiToRow.Add("emoji_flags_isle_of_man", 220);
			emojiToRow.Add("emoji_flags_israel", 221);
			emojiToRow.Add("emoji_flags_italy", 222);
			emojiToRow.Add("emoji_flags_jamaica", 223);
			emojiToRow.Add("emoji_flags_japan", 224);
			emojiToRow.Add("emoji_flags_jersey", 225);
			emojiToRow.Add("emoji_flags_jordan", 226);
			emojiToRow.Add("emoji_flags_kazakhstan", 227);
			emojiToRow.Add("emoji_flags_kenya", 228);
			emojiToRow.Add("emoji_flags_kiribati", 229);
			emojiToRow.Add("emoji_flags_kosovo", 230);
			emojiToRow.Add("emoji_flags_kuwait", 231);
			emojiToRow.Add("emoji_flags_kyrgyzstan", 232);
			emojiToRow.Add("emoji_flags_laos", 233);
			emojiToRow.Add("emoji_flags_latvia", 234);
			emojiToRow.Add("emoji_flags_lebanon", 235);
			emojiToRow.Add("emoji_flags_lesotho", 236);
			emojiToRow.Add("emoji_flags_liberia", 237);
			emojiToRow.Add("emoji_flags_libya", 238);
			emojiToRow.Add("emoji_flags_liechtenstein", 239);
			emojiToRow.Add("emoji_flags_lithuania", 240);
			emojiToRow.Add("emoji_flags_luxembourg", 241);
			emojiToRow.Add("emoji_flags_macau_sar_china", 242);
			emojiToRow.Add("emoji_flags_macedonia", 243);
			emojiToRow.Add("emoji_flags_madagascar", 244);
			emojiToRow.Add("emoji_flags_malawi", 245);
			emojiToRow.Add("emoji_flags_malaysia", 246);
			emojiToRow.Add("emoji_flags_maldives", 247);
			emojiToRow.Add("emoji_flags_mali", 248);
			emojiToRow.Add("emoji_flags_malta", 249);
			emojiToRow.Add("emoji_flags_marshall_islands", 250);
			emojiToRow.Add("emoji_flags_martinique", 251);
			emojiToRow.Add("emoji_flags_mauritania", 252);
			emojiToRow.Add("emoji_flags_mauritius", 253);
			emojiToRow.Add("emoji_flags_mayotte", 254);
			emojiToRow.Add("emoji_flags_mexico", 255);
			emojiToRow.Add("emoji_flags_micronesia", 256);
			emojiToRow.Add("emoji_flags_moldova", 257);
			emojiToRow.Add("emoji_flags_monaco", 258);
			emojiToRow.Add("emoji_flags_mongolia", 259);
			emojiToRow.Add("emoji_flags_montenegro", 260);
			emojiToRow.Add("emoji_flags_montserrat", 261);
			emojiToRow.Add("emoji_flags_morocco", 262);
			emojiToRow.Add("emoji_flags_mozambique", 263);
			emojiToRow.Add("emoji_flags_myanmar_burma", 264);
			emojiToRow.Add("emoji_flags_namibia", 265);
			emojiToRow.Add("emoji_flags_nauru", 266);
			emojiToRow.Add("emoji_flags_nepal", 267);
			emojiToRow.Add("emoji_flags_netherlands", 268);
			emojiToRow.Add("emoji_flags_new_caledonia", 269);
			emojiToRow.Add("emoji_flags_new_zealand", 270);
			emojiToRow.Add("emoji_flags_nicaragua", 271);
			emojiToRow.Add("emoji_flags_niger", 272);
			emojiToRow.Add("emoji_flags_nigeria", 273);
			emojiToRow.Add("emoji_flags_niue", 274);
			emojiToRow.Add("emoji_flags_norfolk_island", 275);
			emojiToRow.Add("emoji_flags_north_korea", 276);
			emojiToRow.Add("emoji_flags_northern_mariana_islands", 277);
			emojiToRow.Add("emoji_flags_norway", 278);
			emojiToRow.Add("emoji_flags_oman", 279);
			emojiToRow.Add("emoji_flags_pakistan", 280);
			emojiToRow.Add("emoji_flags_palau", 281);
			emojiToRow.Add("emoji_flags_palestinian_territories", 282);
			emojiToRow.Add("emoji_flags_panama", 283);
			emojiToRow.Add("emoji_flags_papua_new_guinea", 284);
			emojiToRow.Add("emoji_flags_paraguay", 285);
			emojiToRow.Add("emoji_flags_peru", 286);
			emojiToRow.Add("emoji_flags_philippines", 287);
			emojiToRow.Add("emoji_flags_pirate_flag", 288);
			emojiToRow.Add("emoji_flags_pitcairn_islands", 289);
			emojiToRow.Add("emoji_flags_poland", 290);
			emojiToRow.Add("emoji_flags_portugal", 291);
			emojiToRow.Add("emoji_flags_puerto_rico", 292);
			emojiToRow.Add("emoji_flags_qatar", 293);
			emojiToRow.Add("emoji_flags_rainbow_flag", 294);
			emojiToRow.Add("emoji_flags_reunion", 295);
			emojiToRow.Add("emoji_flags_romania", 296);
			emojiToRow.Add("emoji_flags_russia", 297);
			emojiToRow.Add("emoji_flags_rwanda", 298);
			emojiToRow.Add("emoji_flags_samoa", 299);
			emojiToRow.Add("emoji_flags_san_marino", 300);
			emojiToRow.Add("emoji_flags_sao_tome_amp_principe", 301);
			emojiToRow.Add("emoji_flags_saudi_arabia", 302);
			emojiToRow.Add("emoji_flags_scotland", 303);
			emojiToRow.Add("emoji_flags_senegal", 304);
			emojiToRow.Add("emoji_flags_serbia", 305);
			emojiToRow.Add("emoji_flags_seychelles", 306);
			emojiToRow.Add("emoji_flags_sierra_leone", 307);
			emojiToRow.Add("emoji_flags_singapore", 308);
			emojiToRow.Add("emoji_flags_sint_maarten", 309);
			emojiToRow.Add("emoji_flags_slovakia", 310);
			emojiToRow.Add("emoji_flags_slovenia", 311);
			emojiToRow.Add("emoji_flags_solomon_islands", 312);
			emojiToRow.Add("emoji_flags_somalia", 313);
			emojiToRow.Add("emoji_flags_south_africa", 314);
			emojiToRow.Add("emoji_flags_south_georgia_amp_south_sandwich_islands", 315);
			emojiToRow.Add("emoji_flags_south_korea", 316);
			emojiToRow.Add("emoji_flags_south_sudan", 317);
			emojiToRow.Add("emoji_flags_spain", 318);
			emojiToRow.Add("emoji_flags_sri_lanka", 319);
			emojiToRow.Add("emoji_flags_st_barthelemy", 320);
			emojiToRow.Add("emoji_flags_st_helena", 321);
			emojiToRow.Add("emoji_flags_st_kitts_amp_nevis", 322);
			emojiToRow.Add("emoji_flags_st_lucia", 323);
			emojiToRow.Add("emoji_flags_st_martin", 324);
			emojiToRow.Add("emoji_flags_st_pierre_amp_miquelon", 325);
			emojiToRow.Add("emoji_flags_st_vincent_amp_grenadines", 326);
			emojiToRow.Add("emoji_flags_sudan", 327);
			emojiToRow.Add("emoji_flags_suriname", 328);
			emojiToRow.Add("emoji_flags_svalbard_amp_jan_mayen", 329);
			emojiToRow.Add("emoji_flags_swaziland", 330);
			emojiToRow.Add("emoji_flags_sweden", 331);
			emojiToRow.Add("emoji_flags_switzerland", 332);
			emojiToRow.Add("emoji_flags_syria", 333);
			emojiToRow.Add("emoji_flags_taiwan", 334);
			emojiToRow.Add("emoji_flags_tajikistan", 335);
			emojiToRow.Add("emoji_flags_tanzania", 336);
			emojiToRow.Add("emoji_flags_thailand", 337);
			emojiToRow.Add("emoji_flags_timor_leste", 338);
			emojiToRow.Add("emoji_flags_togo", 339);
			emojiToRow.Add("emoji_flags_tokelau", 340);
			emojiToRow.Add("emoji_flags_tonga", 341);
			emojiToRow.Add("emoji_flags_triangular_flag", 342);
			emojiToRow.Add("emoji_flags_trinidad_amp_tobago", 343);
			emojiToRow.Add("emoji_flags_tristan_da_cunha", 344);
			emojiToRow.Add("emoji_flags_tunisia", 345);
			emojiToRow.Add("emoji_flags_turkey", 346);
			emojiToRow.Add("emoji_flags_turkmenistan", 347);
			emojiToRow.Add("emoji_flags_turks_amp_caicos_islands", 348);
			emojiToRow.Add("emoji_flags_tuvalu", 349);
			emojiToRow.Add("emoji_flags_uganda", 350);
			emojiToRow.Add("emoji_flags_ukraine", 351);
			emojiToRow.Add("emoji_flags_united_arab_emirates", 352);
			emojiToRow.Add("emoji_flags_united_kingdom", 353);
			emojiToRow.Add("emoji_flags_united_nations", 354);
			emojiToRow.Add("emoji_flags_united_states", 355);
			emojiToRow.Add("emoji_flags_uruguay", 356);
			emojiToRow.Add("emoji_flags_us_outlying_islands", 357);
			emojiToRow.Add("emoji_flags_us_virgin_islands", 358);
			emojiToRow.Add("emoji_flags_uzbekistan", 359);
			emojiToRow.Add("emoji_flags_vanuatu", 360);
			emojiToRow.Add("emoji_flags_vatican_city", 361);
			emojiToRow.Add("emoji_flags_venezuela", 362);
			emojiToRow.Add("emoji_flags_vietnam", 363);
			emojiToRow.Add("emoji_flags_wales", 364);
			emojiToRow.Add("emoji_flags_wallis_amp_futuna", 365);
			emojiToRow.Add("emoji_flags_western_sahara", 366);
			emojiToRow.Add("emoji_flags_white_flag", 367);
			emojiToRow.Add("emoji_flags_yemen", 368);
			emojiToRow.Add("emoji_flags_zambia", 369);
			emojiToRow.Add("emoji_flags_zimbabwe", 370);
			emojiToRow.Add("emoji_food_avocado", 371);
			emojiToRow.Add("emoji_food_baby_bottle", 372);
			emojiToRow.Add("emoji_food_bacon", 373);
			emojiToRow.Add("emoji_food_bagel", 374);
			emojiToRow.Add("emoji_food_baguette_bread", 375);
			emojiToRow.Add("emoji_food_banana", 376);
			emojiToRow.Add("emoji_food_beer_mug", 377);
			emojiToRow.Add("emoji_food_bento_box", 378);
			emojiToRow.Add("emoji_food_birthday_cake", 379);
			emojiToRow.Add("emoji_food_bottle_with_popping_cork", 380);
			emojiToRow.Add("emoji_food_bowl_with_spoon", 381);
			emojiToRow.Add("emoji_food_bread", 382);
			emojiToRow.Add("emoji_food_broccoli", 383);
			emojiToRow.Add("emoji_food_burrito", 384);
			emojiToRow.Add("emoji_food_candy", 385);
			emojiToRow.Add("emoji_food_carrot", 386);
			emojiToRow.Add("emoji_food_cheese_wedge", 387);
			emojiToRow.Add("emoji_food_cherries", 388);
			emojiToRow.Add("emoji_food_chestnut", 389);
			emojiToRow.Add("emoji_food_chocolate_bar", 390);
			emojiToRow.Add("emoji_food_clinking_beer_mugs", 391);
			emojiToRow.Add("emoji_food_clinking_glasses", 392);
			emojiToRow.Add("emoji_food_cocktail_glass", 393);
			emojiToRow.Add("emoji_food_coconut", 394);
			emojiToRow.Add("emoji_food_cooked_rice", 395);
			emojiToRow.Add("emoji_food_cookie", 396);
			emojiToRow.Add("emoji_food_cooking", 397);
			emojiToRow.Add("emoji_food_croissant", 398);
			emojiToRow.Add("emoji_food_cucumber", 399);
			emojiToRow.Add("emoji_food_cup_with_straw", 400);
			emojiToRow.Add("emoji_food_cupcake", 401);
			emojiToRow.Add("emoji_food_curry_rice", 402);
			emojiToRow.Add("emoji_food_custard", 403);
			emojiToRow.Add("emoji_food_cut_of_meat", 404);
			emojiToRow.Add("emoji_food_dango", 405);
			emojiToRow.Add("emoji_food_doughnut", 406);
			emojiToRow.Add("emoji_food_dumpling", 407);
			emojiToRow.Add("emoji_food_ear_of_corn", 408);
			emojiToRow.Add("emoji_food_egg", 409);
			emojiToRow.Add("emoji_food_eggplant", 410);
			emojiToRow.Add("emoji_food_fork_and_knife_with_plate", 411);
			emojiToRow.Add("emoji_food_french_fries", 412);
			emojiToRow.Add("emoji_food_fried_shrimp", 413);
			emojiToRow.Add("emoji_food_glass_of_milk", 414);
			emojiToRow.Add("emoji_food_grapes", 415);
			emojiToRow.Add("emoji_food_green_apple", 416);
			emojiToRow.Add("emoji_food_green_salad", 417);
			emojiToRow.Add("emoji_food_hamburger", 418);
			emojiToRow.Add("emoji_food_honey_pot", 419);
			emojiToRow.Add("emoji_food_hot_beverage", 420);
			emojiToRow.Add("emoji_food_hot_dog", 421);
			emojiToRow.Add("emoji_food_leafy_green", 422);
			emojiToRow.Add("emoji_food_lemon", 423);
			emojiToRow.Add("emoji_food_lollipop", 424);
			emojiToRow.Add("emoji_food_pancakes", 425);
			emojiToRow.Add("emoji_food_peach", 426);
			emojiToRow.Add("emoji_food_pear", 427);
			emojiToRow.Add("emoji_food_pie", 428);
			emojiToRow.Add("emoji_food_pizza", 429);
			emojiToRow.Add("emoji_food_pretzel", 430);
			emojiToRow.Add("emoji_food_sandwich", 431);
			emojiToRow.Add("emoji_food_shallow_pan_of_food", 432);
			emojiToRow.Add("emoji_food_spaghetti", 433);
			emojiToRow.Add("emoji_food_stuffed_flatbread", 434);
			emojiToRow.Add("emoji_food_teacup_without_handle", 435);
			emojiToRow.Add("emoji_food_watermelon", 436);
			emojiToRow.Add("emoji_food_wine_glass", 437);
			emojiToRow.Add("emoji_nature_baby_chick", 438);
			emojiToRow.Add("emoji_nature_bear_face", 439);
			emojiToRow.Add("emoji_nature_cactus", 440);
			emojiToRow.Add("emoji_nature_cat", 441);
			emojiToRow.Add("emoji_nature_cat_face", 442);
			emojiToRow.Add("emoji_nature_chicken", 443);
			emojiToRow.Add("emoji_nature_christmas_tree", 444);
			emojiToRow.Add("emoji_nature_cloud", 445);
			emojiToRow.Add("emoji_nature_cloud_with_lightning", 446);
			emojiToRow.Add("emoji_nature_cloud_with_lightning_and_rain", 447);
			emojiToRow.Add("emoji_nature_cloud_with_rain", 448);
			emojiToRow.Add("emoji_nature_cloud_with_snow", 449);
			emojiToRow.Add("emoji_nature_crab", 450);
			emojiToRow.Add("emoji_nature_dog", 451);
			emojiToRow.Add("emoji_nature_dog_face", 452);
			emojiToRow.Add("emoji_nature_dove", 453);
			emojiToRow.Add("emoji_nature_elephant", 454);
			emojiToRow.Add("emoji_nature_evergreen_tree", 455);
			emojiToRow.Add("emoji_nature_ewe", 456);
			emojiToRow.Add("emoji_nature_four_leaf_clover", 457);
			emojiToRow.Add("emoji_nature_fox_face", 458);
			emojiToRow.Add("emoji_nature_front_facing_baby_chick", 459);
			emojiToRow.Add("emoji_nature_globe_showing_americas", 460);
			emojiToRow.Add("emoji_nature_globe_showing_europe_africa", 461);
			emojiToRow.Add("emoji_nature_hamster_face", 462);
			emojiToRow.Add("emoji_nature_hear_no_evil_monkey", 463);
			emojiToRow.Add("emoji_nature_herb", 464);
			emojiToRow.Add("emoji_nature_high_voltage", 465);
			emojiToRow.Add("emoji_nature_horse_face", 466);
			emojiToRow.Add("emoji_nature_last_quarter_moon_face", 467);
			emojiToRow.Add("emoji_nature_leaf_fluttering_in_wind", 468);
			emojiToRow.Add("emoji_nature_lion_face", 469);
			emojiToRow.Add("emoji_nature_lobster", 470);
			emojiToRow.Add("emoji_nature_maple_leaf", 471);
			emojiToRow.Add("emoji_nature_monkey_face", 472);
			emojiToRow.Add("emoji_nature_panda_face", 473);
			emojiToRow.Add("emoji_nature_rainbow", 474);
			emojiToRow.Add("emoji_nature_sauropod", 475);
			emojiToRow.Add("emoji_nature_seedling", 476);
			emojiToRow.Add("emoji_nature_shark", 477);
			emojiToRow.Add("emoji_nature_snowflake", 478);
			emojiToRow.Add("emoji_nature_snowman", 479);
			emojiToRow.Add("emoji_nature_snowman_without_snow", 480);
			emojiToRow.Add("emoji_nature_spider", 481);
			emojiToRow.Add("emoji_nature_sun_behind_large_cloud", 482);
			emojiToRow.Add("emoji_nature_sun_behind_small_cloud", 483);
			emojiToRow.Add("emoji_nature_sun_with_face", 484);
			emojiToRow.Add("emoji_nature_t_rex", 485);
			emojiToRow.Add("emoji_nature_tiger", 486);
			emojiToRow.Add("emoji_nature_tiger_face", 487);
			emojiToRow.Add("emoji_nature_tulip", 488);
			emojiToRow.Add("emoji_nature_water_wave", 489);
			emojiToRow.Add("emoji_objects_abacus", 490);
			emojiToRow.Add("emoji_objects_balloon", 491);
			emojiToRow.Add("emoji_objects_basket", 492);
			emojiToRow.Add("emoji_objects_bathtub", 493);
			emojiToRow.Add("emoji_objects_bed", 494);
			emojiToRow.Add("emoji_objects_blue_book", 495);
			emojiToRow.Add("emoji_objects_books", 496);
			emojiToRow.Add("emoji_objects_broom", 497);
			emojiToRow.Add("emoji_objects_card_index_dividers", 498);
			emojiToRow.Add("emoji_objects_carp_streamer", 499);
			emojiToRow.Add("emoji_objects_chart_decreasing", 500);
			emojiToRow.Add("emoji_objects_confetti_ball", 501);
			emojiToRow.Add("emoji_objects_couch_and_lamp", 502);
			emojiToRow.Add("emoji_objects_crayon", 503);
			emojiToRow.Add("emoji_objects_dna", 504);
			emojiToRow.Add("emoji_objects_electric_plug", 505);
			emojiToRow.Add("emoji_objects_flashlight", 506);
			emojiToRow.Add("emoji_objects_hammer", 507);
			emojiToRow.Add("emoji_objects_joystick", 508);
			emojiToRow.Add("emoji_objects_key", 509);
			emojiToRow.Add("emoji_objects_laptop_computer", 510);
			emojiToRow.Add("emoji_objects_light_bulb", 511);
			emojiToRow.Add("emoji_objects_memo", 512);
			emojiToRow.Add("emoji_objects_microbe", 513);
			emojiToRow.Add("emoji_objects_microscope", 514);
			emojiToRow.Add("emoji_objects_mobile_phone", 515);
			emojiToRow.Add("emoji_objects_movie_camera", 516);
			emojiToRow.Add("emoji_objects_newspaper", 517);
			emojiToRow.Add("emoji_objects_notebook", 518);
			emojiToRow.Add("emoji_objects_notebook_with_decorative_cover", 519);
			emojiToRow.Add("emoji_objects_open_mailbox_with_raised_flag", 520);
			emojiToRow.Add("emoji_objects_optical_disk", 521);
			emojiToRow.Add("emoji_objects_page_facing_up", 522);
			emojiToRow.Add("emoji_objects_party_popper", 523);
			emojiToRow.Add("emoji_objects_pen", 524);
			emojiToRow.Add("emoji_objects_pencil", 525);
			emojiToRow.Add("emoji_objects_pill", 526);
			emojiToRow.Add("emoji_objects_potable_water", 527);
			emojiToRow.Add("emoji_objects_roll_of_paper", 528);
			emojiToRow.Add("emoji_objects_rolled_up_newspaper", 529);
			emojiToRow.Add("emoji_objects_shopping_bags", 530);
			emojiToRow.Add("emoji_objects_shopping_cart", 531);
			emojiToRow.Add("emoji_objects_shower", 532);
			emojiToRow.Add("emoji_objects_soap", 533);
			emojiToRow.Add("emoji_objects_sponge", 534);
			emojiToRow.Add("emoji_objects_squeeze_bottle", 535);
			emojiToRow.Add("emoji_objects_studio_microphone", 536);
			emojiToRow.Add("emoji_objects_teddy_bear", 537);
			emojiToRow.Add("emoji_objects_timer_clock", 538);
			emojiToRow.Add("emoji_objects_toilet", 539);
			emojiToRow.Add("emoji_objects_triangular_ruler", 540);
			emojiToRow.Add("emoji_objects_video_camera", 541);
			emojiToRow.Add("emoji_objects_wastebasket", 542);
			emojiToRow.Add("emoji_objects_wrapped_gift", 543);
			emojiToRow.Add("emoji_people_alien", 544);
			emojiToRow.Add("emoji_people_angry_face", 545);
			emojiToRow.Add("emoji_people_angry_face_with_horns", 546);
			emojiToRow.Add("emoji_people_anguished_face", 547);
			emojiToRow.Add("emoji_people_anxious_face_with_sweat", 548);
			emojiToRow.Add("emoji_people_astonished_face", 549);
			emojiToRow.Add("emoji_people_baby", 550);
			emojiToRow.Add("emoji_people_baby_angel", 551);
			emojiToRow.Add("emoji_people_beaming_face_with_smiling_eyes", 552);
			emojiToRow.Add("emoji_people_bikini", 553);
			emojiToRow.Add("emoji_people_billed_cap", 554);
			emojiToRow.Add("emoji_people_brain", 555);
			emojiToRow.Add("emoji_people_call_me_hand", 556);
			emojiToRow.Add("emoji_people_child", 557);
			emojiToRow.Add("emoji_people_closed_umbrella", 558);
			emojiToRow.Add("emoji_people_clown_face", 559);
			emojiToRow.Add("emoji_people_coat", 560);
			emojiToRow.Add("emoji_people_couple_with_heart", 561);
			emojiToRow.Add("emoji_people_couple_with_heart_man_man", 562);
			emojiToRow.Add("emoji_people_couple_with_heart_woman_man", 563);
			emojiToRow.Add("emoji_people_couple_with_heart_woman_woman", 564);
			emojiToRow.Add("emoji_people_crown", 565);
			emojiToRow.Add("emoji_people_crying_face", 566);
			emojiToRow.Add("emoji_people_disappointed_face", 567);
			emojiToRow.Add("emoji_people_dizzy_face", 568);
			emojiToRow.Add("emoji_people_downcast_face_with_sweat", 569);
			emojiToRow.Add("emoji_people_dress", 570);
			emojiToRow.Add("emoji_people_drooling_face", 571);
			emojiToRow.Add("emoji_people_ear", 572);
			emojiToRow.Add("emoji_people_exploding_head", 573);
			emojiToRow.Add("emoji_people_expressionless_face", 574);
			emojiToRow.Add("emoji_people_eye", 575);
			emojiToRow.Add("emoji_people_eyes", 576);
			emojiToRow.Add("emoji_people_face_blowing_a_kiss", 577);
			emojiToRow.Add("emoji_people_face_savoring_food", 578);
			emojiToRow.Add("emoji_people_face_screaming_in_fear", 579);
			emojiToRow.Add("emoji_people_face_vomiting", 580);
			emojiToRow.Add("emoji_people_face_with_hand_over_mouth", 581);
			emojiToRow.Add("emoji_people_face_with_head_bandage", 582);
			emojiToRow.Add("emoji_people_face_with_medical_mask", 583);
			emojiToRow.Add("emoji_people_face_with_monocle", 584);
			emojiToRow.Add("emoji_people_face_with_open_mouth", 585);
			emojiToRow.Add("emoji_people_face_with_raised_eyebrow", 586);
			emojiToRow.Add("emoji_people_face_with_rolling_eyes", 587);
			emojiToRow.Add("emoji_people_face_with_steam_from_nose", 588);
			emojiToRow.Add("emoji_people_face_with_symbols_on_mouth", 589);
			emojiToRow.Add("emoji_people_face_with_tears_of_joy", 590);
			emojiToRow.Add("emoji_people_face_with_thermometer", 591);
			emojiToRow.Add("emoji_people_face_with_tongue", 592);
			emojiToRow.Add("emoji_people_face_without_mouth", 593);
			emojiToRow.Add("emoji_people_fearful_face", 594);
			emojiToRow.Add("emoji_people_flexed_biceps", 595);
			emojiToRow.Add("emoji_people_flushed_face", 596);
			emojiToRow.Add("emoji_people_folded_hands", 597);
			emojiToRow.Add("emoji_people_foot", 598);
			emojiToRow.Add("emoji_people_frowning_face", 599);
			emojiToRow.Add("emoji_people_frowning_face_with_open_mouth", 600);
			emojiToRow.Add("emoji_people_girl", 601);
			emojiToRow.Add("emoji_people_glasses", 602);
			emojiToRow.Add("emoji_people_gloves", 603);
			emojiToRow.Add("emoji_people_goggles", 604);
			emojiToRow.Add("emoji_people_graduation_cap", 605);
			emojiToRow.Add("emoji_people_grimacing_face", 606);
			emojiToRow.Add("emoji_people_grinning_face", 607);
			emojiToRow.Add("emoji_people_grinning_face_with_big_eyes", 608);
			emojiToRow.Add("emoji_people_grinning_face_with_smiling_eyes", 609);
			emojiToRow.Add("emoji_people_grinning_face_with_sweat", 610);
			emojiToRow.Add("emoji_people_grinning_squinting_face", 611);
			emojiToRow.Add("emoji_people_handbag", 612);
			emojiToRow.Add("emoji_people_high_heeled_shoe", 613);
			emojiToRow.Add("emoji_people_hiking_boot", 614);
			emojiToRow.Add("emoji_people_hot_face", 615);
			emojiToRow.Add("emoji_people_hugging_face", 616);
			emojiToRow.Add("emoji_people_hushed_face", 617);
			emojiToRow.Add("emoji_people_jack_o_lantern", 618);
			emojiToRow.Add("emoji_people_jeans", 619);
			emojiToRow.Add("emoji_people_kimono", 620);
			emojiToRow.Add("emoji_people_kissing_face_with_closed_eyes", 621);
			emojiToRow.Add("emoji_people_lab_coat", 622);
			emojiToRow.Add("emoji_people_leg", 623);
			emojiToRow.Add("emoji_people_lipstick", 624);
			emojiToRow.Add("emoji_people_loudly_crying_face", 625);
			emojiToRow.Add("emoji_people_luggage", 626);
			emojiToRow.Add("emoji_people_lying_face", 627);
			emojiToRow.Add("emoji_people_man_curly_haired", 628);
			emojiToRow.Add("emoji_people_man_getting_haircut", 629);
			emojiToRow.Add("emoji_people_man_teacher", 630);
			emojiToRow.Add("emoji_people_mans_shoe", 631);
			emojiToRow.Add("emoji_people_mouth", 632);
			emojiToRow.Add("emoji_people_mrs_claus", 633);
			emojiToRow.Add("emoji_people_necktie", 634);
			emojiToRow.Add("emoji_people_nose", 635);
			emojiToRow.Add("emoji_people_partying_face", 636);
			emojiToRow.Add("emoji_people_person_getting_haircut", 637);
			emojiToRow.Add("emoji_people_person_running", 638);
			emojiToRow.Add("emoji_people_pile_of_poo", 639);
			emojiToRow.Add("emoji_people_police_officer", 640);
			emojiToRow.Add("emoji_people_prince", 641);
			emojiToRow.Add("emoji_people_princess", 642);
			emojiToRow.Add("emoji_people_purse", 643);
			emojiToRow.Add("emoji_people_raised_back_of_hand", 644);
			emojiToRow.Add("emoji_people_raised_fist", 645);
			emojiToRow.Add("emoji_people_raised_hand", 646);
			emojiToRow.Add("emoji_people_raising_hands", 647);
			emojiToRow.Add("emoji_people_relieved_face", 648);
			emojiToRow.Add("emoji_people_ring", 649);
			emojiToRow.Add("emoji_people_rolling_on_the_floor_laughing", 650);
			emojiToRow.Add("emoji_people_running_shoe", 651);
			emojiToRow.Add("emoji_people_sad_but_relieved_face", 652);
			emojiToRow.Add("emoji_people_santa_claus", 653);
			emojiToRow.Add("emoji_people_scarf", 654);
			emojiToRow.Add("emoji_people_school_backpack", 655);
			emojiToRow.Add("emoji_people_shushing_face", 656);
			emojiToRow.Add("emoji_people_sleeping_face", 657);
			emojiToRow.Add("emoji_people_sleepy_face", 658);
			emojiToRow.Add("emoji_people_slightly_frowning_face", 659);
			emojiToRow.Add("emoji_people_slightly_smiling_face", 660);
			emojiToRow.Add("emoji_people_smiling_face", 661);
			emojiToRow.Add("emoji_people_smiling_face_with_heart_eyes", 662);
			emojiToRow.Add("emoji_people_smiling_face_with_sunglasses", 663);
			emojiToRow.Add("emoji_people_smirking_face", 664);
			emojiToRow.Add("emoji_people_sneezing_face", 665);
			emojiToRow.Add("emoji_people_socks", 666);
			emojiToRow.Add("emoji_people_squinting_face_with_tongue", 667);
			emojiToRow.Add("emoji_people_sunglasses", 668);
			emojiToRow.Add("emoji_people_superhero", 669);
			emojiToRow.Add("emoji_people_supervillain", 670);
			emojiToRow.Add("emoji_people_t_shirt", 671);
			emojiToRow.Add("emoji_people_thinking_face", 672);
			emojiToRow.Add("emoji_people_tired_face", 673);
			emojiToRow.Add("emoji_people_tongue", 674);
			emojiToRow.Add("emoji_people_tooth", 675);
			emojiToRow.Add("emoji_people_top_hat", 676);
			emojiToRow.Add("emoji_people_unamused_face", 677);
			emojiToRow.Add("emoji_people_upside_down_face", 678);
			emojiToRow.Add("emoji_people_weary_face", 679);
			emojiToRow.Add("emoji_people_winking_face", 680);
			emojiToRow.Add("emoji_people_winking_face_with_tongue", 681);
			emojiToRow.Add("emoji_people_woman_cook", 682);
			emojiToRow.Add("emoji_people_woman_curly_haired", 683);
			emojiToRow.Add("emoji_people_woman_factory_worker", 684);
			emojiToRow.Add("emoji_people_woman_firefighter", 685);
			emojiToRow.Add("emoji_people_woman_superhero", 686);
			emojiToRow.Add("emoji_people_woman_supervillain", 687);
			emojiToRow.Add("emoji_people_womans_boot", 688);
			emojiToRow.Add("emoji_people_womans_clothes", 689);
			emojiToRow.Add("emoji_people_womans_flat_shoe", 690);
			emojiToRow.Add("emoji_people_womans_hat", 691);
			emojiToRow.Add("emoji_people_womans_sandal", 692);
			emojiToRow.Add("emoji_people_woozy_face", 693);
			emojiToRow.Add("emoji_people_worried_face", 694);
			emojiToRow.Add("emoji_people_zany_face", 695);
			emojiToRow.Add("emoji_people_zipper_mouth_face", 696);
			emojiToRow.Add("emoji_symbols_beating_heart", 697);
			emojiToRow.Add("emoji_symbols_club_suit", 698);
			emojiToRow.Add("emoji_symbols_diamond_suit", 699);
			emojiToRow.Add("emoji_symbols_heart_suit", 700);
			emojiToRow.Add("emoji_symbols_heavy_division_sign", 701);
			emojiToRow.Add("emoji_symbols_heavy_minus_sign", 702);
			emojiToRow.Add("emoji_symbols_heavy_multiplication_x", 703);
			emojiToRow.Add("emoji_symbols_heavy_plus_sign", 704);
			emojiToRow.Add("emoji_symbols_medical_symbol", 705);
			emojiToRow.Add("emoji_symbols_spade_suit", 706);
			emojiToRow.Add("emoji_symbols_speech_balloon", 707);
			emojiToRow.Add("emoji_symbols_zzz", 708);
			emojiToRow.Add("emoji_travel_airplane", 709);
			emojiToRow.Add("emoji_travel_airplane_departure", 710);
			emojiToRow.Add("emoji_travel_ambulance", 711);
			emojiToRow.Add("emoji_travel_articulated_lorry", 712);
			emojiToRow.Add("emoji_travel_automobile", 713);
			emojiToRow.Add("emoji_travel_bank", 714);
			emojiToRow.Add("emoji_travel_bicycle", 715);
			emojiToRow.Add("emoji_travel_bullet_train", 716);
			emojiToRow.Add("emoji_travel_bus", 717);
			emojiToRow.Add("emoji_travel_camping", 718);
			emojiToRow.Add("emoji_travel_canoe", 719);
			emojiToRow.Add("emoji_travel_church", 720);
			emojiToRow.Add("emoji_travel_cityscape", 721);
			emojiToRow.Add("emoji_travel_desert_island", 722);
			emojiToRow.Add("emoji_travel_ferris_wheel", 723);
			emojiToRow.Add("emoji_travel_ferry", 724);
			emojiToRow.Add("emoji_travel_fire_engine", 725);
			emojiToRow.Add("emoji_travel_helicopter", 726);
			emojiToRow.Add("emoji_travel_hospital", 727);
			emojiToRow.Add("emoji_travel_hotel", 728);
			emojiToRow.Add("emoji_travel_house_with_garden", 729);
			emojiToRow.Add("emoji_travel_kaaba", 730);
			emojiToRow.Add("emoji_travel_kick_scooter", 731);
			emojiToRow.Add("emoji_travel_milky_way", 732);
			emojiToRow.Add("emoji_travel_minibus", 733);
			emojiToRow.Add("emoji_travel_moai", 734);
			emojiToRow.Add("emoji_travel_mosque", 735);
			emojiToRow.Add("emoji_travel_motor_scooter", 736);
			emojiToRow.Add("emoji_travel_motorcycle", 737);
			emojiToRow.Add("emoji_travel_mountain", 738);
			emojiToRow.Add("emoji_travel_national_park", 739);
			emojiToRow.Add("emoji_travel_oncoming_taxi", 740);
			emojiToRow.Add("emoji_travel_passenger_ship", 741);
			emojiToRow.Add("emoji_travel_post_office", 742);
			emojiToRow.Add("emoji_travel_racing_car", 743);
			emojiToRow.Add("emoji_travel_rocket", 744);
			emojiToRow.Add("emoji_travel_roller_coaster", 745);
			emojiToRow.Add("emoji_travel_sailboat", 746);
			emojiToRow.Add("emoji_travel_satellite", 747);
			emojiToRow.Add("emoji_travel_school", 748);
			emojiToRow.Add("emoji_travel_shinto_shrine", 749);
			emojiToRow.Add("emoji_travel_ship", 750);
			emojiToRow.Add("emoji_travel_small_airplane", 751);
			emojiToRow.Add("emoji_travel_speedboat", 752);
			emojiToRow.Add("emoji_travel_sport_utility_vehicle", 753);
			emojiToRow.Add("emoji_travel_stadium", 754);
			emojiToRow.Add("emoji_travel_statue_of_liberty", 755);
			emojiToRow.Add("emoji_travel_sunrise_over_mountains", 756);
			emojiToRow.Add("emoji_travel_synagogue", 757);
			emojiToRow.Add("emoji_travel_taxi", 758);
			emojiToRow.Add("emoji_travel_tokyo_tower", 759);
			emojiToRow.Add("emoji_travel_tram_car", 760);
			emojiToRow.Add("emoji_travel_umbrella_on_ground", 761);
			// Slot 762 is the last tile: row 108 of column 6, the bottom-right corner of the 7 ×
			// 109 sheet.
			emojiToRow.Add("emoji_travel_world_map", 762);
        }
    }
}
