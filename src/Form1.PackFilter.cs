using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using s4pi.Package;

namespace TS4SoundTool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shows the game lists of the chosen entry: "All", "Base Game" or one pack, by the slots
        /// SetupGamePacks filled for it. Empty slots stay null, and every reader skips them.
        /// </summary>
        private void PackFilter_comboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when nothing is chosen. The early return leaves the loaded
            // resources in place instead of resetting them to empty.
            string pack = (string)PackFilter_comboBox.SelectedItem;
            if (pack == null)
                return;

            // The old resources are dropped before any loader runs, so lists from the previous
            // pack do not mix with the new ones.
            ResetResources();
            // A name with no case here skips SelectPacks. The loaders below then reread whatever
            // the previous selection left in selectedSPacks and selectedCPacks.
            switch (pack)
            {
                case "All": SelectPacks(allSPacks, allCPacks); break;
                // Base Game and some packs split their client packages over two or three arrays.
                // SelectPacks joins them into one list.
                case "Base Game": SelectPacks(baseSPack, baseCPacks0, baseCPacks12345); break;
                case "Get to Work": SelectPacks(EP01SPack, EP01CPacks); break;
                case "Get Together": SelectPacks(EP02SPack, EP02CPacks); break;
                case "City Living": SelectPacks(EP03SPack, EP03CPacks0, EP03CPacks1); break;
                case "Cats & Dogs": SelectPacks(EP04SPack, EP04CPacks0, EP04CPacks1); break;
                case "Seasons": SelectPacks(EP05SPack, EP05CPacks); break;
                case "Get Famous": SelectPacks(EP06SPack, EP06CPacks0, EP06CPacks1); break;
                case "Island Living": SelectPacks(EP07SPack, EP07CPacks); break;
                case "Discover University": SelectPacks(EP08SPack, EP08CPacks); break;
                case "Eco Lifestyle": SelectPacks(EP09SPack, EP09CPacks); break;
                case "Snowy Escape": SelectPacks(EP10SPack, EP10CPacks); break;
                case "Cottage Living": SelectPacks(EP11SPack, EP11CPacks); break;
                case "High School Years": SelectPacks(EP12SPack, EP12CPacks); break;
                case "Growing Together": SelectPacks(EP13SPack, EP13CPacks); break;
                case "Horse Ranch": SelectPacks(EP14SPack, EP14CPacks); break;
                case "For Rent": SelectPacks(EP15SPack, EP15CPacks); break;
                case "Lovestruck": SelectPacks(EP16SPack, EP16CPacks); break;
                case "Life & Death": SelectPacks(EP17SPack, EP17CPacks0, EP17CPacks1); break;
                case "Businesses & Hobbies": SelectPacks(EP18SPack, EP18CPacks); break;
                case "Enchanted by Nature": SelectPacks(EP19SPack, EP19CPacks0, EP19CPacks1); break;
                case "Holiday Celebration": SelectPacks(FP01SPack, FP01CPacks); break;
                case "Outdoor Retreat": SelectPacks(GP01SPack, GP01CPacks); break;
                case "Spa Day": SelectPacks(GP02SPack, GP02CPacks); break;
                case "Dine Out": SelectPacks(GP03SPack, GP03CPacks); break;
                case "Vampires": SelectPacks(GP04SPack, GP04CPacks); break;
                case "Parenthood": SelectPacks(GP05SPack, GP05CPacks); break;
                case "Jungle Adventure": SelectPacks(GP06SPack, GP06CPacks); break;
                case "StrangerVille": SelectPacks(GP07SPack, GP07CPacks); break;
                case "Realm of Magic": SelectPacks(GP08SPack, GP08CPacks); break;
                case "Star Wars™: Journey to Batuu": SelectPacks(GP09SPack, GP09CPacks); break;
                case "Dream Home Decorator": SelectPacks(GP10SPack, GP10CPacks); break;
                case "My Wedding Stories": SelectPacks(GP11SPack, GP11CPacks); break;
                case "Werewolves": SelectPacks(GP12SPack, GP12CPacks); break;
                case "Luxury Party Stuff": SelectPacks(SP01SPack, SP01CPacks); break;
                case "Perfect Patio Stuff": SelectPacks(SP02SPack, SP02CPacks); break;
                case "Cool Kitchen Stuff": SelectPacks(SP03SPack, SP03CPacks); break;
                case "Spooky Stuff": SelectPacks(SP04SPack, SP04CPacks); break;
                case "Movie Hangout Stuff": SelectPacks(SP05SPack, SP05CPacks); break;
                case "Romantic Garden Stuff": SelectPacks(SP06SPack, SP06CPacks); break;
                case "Kids Room Stuff": SelectPacks(SP07SPack, SP07CPacks); break;
                case "Backyard Stuff": SelectPacks(SP08SPack, SP08CPacks); break;
                case "Vintage Glamour Stuff": SelectPacks(SP09SPack, SP09CPacks); break;
                case "Bowling Night Stuff": SelectPacks(SP10SPack, SP10CPacks); break;
                case "Fitness Stuff": SelectPacks(SP11SPack, SP11CPacks); break;
                case "Toddler Stuff": SelectPacks(SP12SPack, SP12CPacks); break;
                case "Laundry Day Stuff": SelectPacks(SP13SPack, SP13CPacks); break;
                case "My First Pet Stuff": SelectPacks(SP14SPack, SP14CPacks); break;
                case "Moschino Stuff": SelectPacks(SP15SPack, SP15CPacks); break;
                case "Tiny Living Stuff": SelectPacks(SP16SPack, SP16CPacks); break;
                case "Nifty Knitting": SelectPacks(SP17SPack, SP17CPacks); break;
                case "Paranormal Stuff": SelectPacks(SP18SPack, SP18CPacks); break;
                case "Bust the Dust Kit": SelectPacks(SP22SPack, SP22CPacks); break;
                case "Greenhouse Haven Kit": SelectPacks(SP40SPack, SP40CPacks); break;
                case "Basement Treasures Kit": SelectPacks(SP41SPack, SP41CPacks); break;
                case "Home Chef Hustle Stuff": SelectPacks(SP46SPack, SP46CPacks); break;
                case "Crystal Creations Stuff": SelectPacks(SP49SPack, SP49CPacks); break;
                case "Riviera Retreat Kit": SelectPacks(SP52SPack, SP52CPacks); break;
            }

            // LoadCombinedTuning adds to SoundEvents but never creates it. The modal loader reads
            // the stations that LoadCombinedTuning finds, so the order matters.
            SoundEvents = new HashSet<string>();
            // Only the tuning loader reads the selected S packages. The four loaders after it read
            // the flattened client packages.
            LoadCombinedTuning(selectedSPacks);
            LoadMusicData(selectedCPacks);
            LoadModalMusicMappings(selectedCPacks);
            LoadAmbience(selectedCPacks);
            LoadUISounds(selectedCPacks);

            // LoadModalMusicMappings leaves the last music instance it read in propx.
            propx = null;
            ClearPROPX();
        }

        /// <summary>
        /// The lookup array keeps the layout btnPackage_Click builds: slot 0 the open package (or
        /// null), slot 1 empty, the chosen client packages from slot 2.
        /// </summary>
        private void SelectPacks(Package[] sPacks, params Package[][] cPacks)
        {
            // This keeps a reference to the caller's array, not a copy.
            selectedSPacks = sPacks;
            // The arrays are flattened in the order they are passed, so for "Base Game" the
            // baseCPacks0 entries come before baseCPacks12345. Null entries inside an array are
            // copied through as they are.
            selectedCPacks = cPacks.SelectMany(p => p).ToArray();
            // Two slots go ahead of the client packages. For example, three chosen client packages
            // give a length of 5, with the packages at indexes 2 to 4.
            lookupCPacks = new Package[selectedCPacks.Length + 2];
            // This slot holds whatever package currently holds, and that may be null when no
            // package is open.
            lookupCPacks[0] = package;
            // Slot 1 is never written here, so it keeps the default null that new arrays get.
            Array.Copy(selectedCPacks, 0, lookupCPacks, 2, selectedCPacks.Length);
        }
    }
}
