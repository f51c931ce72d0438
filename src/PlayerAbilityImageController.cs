/*
 * Holds sprite arrays and assigns a chosen sprite to the Image on a target Transform.
 * LoadAbilityImage maps ability IDs to positions in abilityImages through a fixed table. The other
 * three loaders treat their type as 1-based and subtract one to get the array index. Each array
 * must be long enough for the indexes it is given, and each target must carry an Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerAbilityImageController : MonoBehaviour {

    public Sprite[] abilityImages;
	public Sprite[] abilityStatImages;
    public Sprite[] abilityCustomStatImages;
	public Sprite[] abilityAttributeImages;

    /// <summary>
    /// IDs 0 to 41 each map to a distinct index from 0 to 41, so abilityImages needs at least 42
    /// entries. IDs and indexes follow different orders; for example, ID 0 uses index 5. Any other
    /// ID keeps index 0, the same sprite as ID 16.
    /// </summary>
    public void LoadAbilityImage(int type, Transform target) {

        int imgIndex = 0;

        switch(type) {

            case 16: //tactician

				imgIndex = 0;

                break;

            case 2: //claw

				imgIndex = 1;

                break;

            case 21: //step_back

				imgIndex = 2;

                break;

			case 39: //cycle

				imgIndex = 33;

				break;

			case 40: //wriggle

				imgIndex = 34;

				break;

			case 41: //lockdown

				imgIndex = 35;

				break;

            case 13: //genius

				imgIndex = 3;

                break;

            case 7: //drilled

				imgIndex = 4;

                break;

            case 0: //trail_blaze

				imgIndex = 5;

                break;

            case 15: //spot_on

				imgIndex = 6;

                break;

            case 8: //eye_of_eagle

				imgIndex = 7;

                break;

            case 12: //mully_grubber

				imgIndex = 8;

                break;

            case 3: //all_backs_to_goal

				imgIndex = 9;

                break;

            case 9: //encourage

				imgIndex = 10;

                break;

            case 11: //man_on

				imgIndex = 11;

                break;

            case 22: //slide_tackle

				imgIndex = 12;

                break;

            case 10: //energy

				imgIndex = 13;

                break;

            case 23: //stamina

				imgIndex = 14;

                break;

            case 17: //puncher

				imgIndex = 15;

                break;

            case 27: //six_pack

				imgIndex = 16;

                break;

            case 28: //steadfast

				imgIndex = 17;

                break;

            case 26: //seizure

				imgIndex = 18;

                break;

            case 18: //switch

				imgIndex = 19;

                break;

            case 29: //thats_ittrix

				imgIndex = 20;

                break;

            case 24: //shut_it_down

				imgIndex = 21;

                break;

            case 6: //diving_tackle

				imgIndex = 22;

                break;

            case 5: //dexterity

				imgIndex = 23;

                break;

			case 33: //breakaway

				imgIndex = 39;

				break;

			case 34: //quick_fire

				imgIndex = 40;
				
				break;

			case 35: //perfect_pass

				imgIndex = 41;
				
				break;

			case 36: //overlap

				imgIndex = 36;

				break;

			case 37: //inferno

				imgIndex = 37;

				break;

			case 38: //shoot_some

				imgIndex = 38;

				break;

            case 1: //focus

				imgIndex = 24;

                break;

            case 14: //goose_step

				imgIndex = 25;

                break;

            case 19: //swivel

				imgIndex = 26;

                break;

            case 4: //domination

				imgIndex = 27;

                break;

            case 25: //showtime

				imgIndex = 28;

                break;

            case 30: //thunderstrike

				imgIndex = 29;

                break;

            case 20: //tiki_taka

				imgIndex = 30;

                break;

            case 31: //fox

				imgIndex = 31;

                break;

			case 32: //confetti

				imgIndex = 32;

				break;

        }

        target.GetComponent<Image>().sprite = abilityImages[imgIndex];
    }

	public void LoadAbilityStatImage(int type, Transform target) {
		
		// Type 1 uses index 0. A type of 0 or below gives a negative index and throws.
		int imgIndex = type - 1; //types start at 1		

		target.GetComponent<Image>().sprite = abilityStatImages[imgIndex];
	}

    public void LoadAbilityCustomStatImage(int type, Transform target) { //type here will be the ID from the ability_list table - we remove 1 from the value to get the zero-based index of the sprite array

        int imgIndex = type - 1; //types start at 1		

        // PlayerAbilityController uses this for stats whose type is 0 or below, passing the stat's
        // id.
        target.GetComponent<Image>().sprite = abilityCustomStatImages[imgIndex];
    }

	public void LoadAbilityAttributeImage(int type, Transform target) {
		
		// Same 1-based rule as the stat images: type 1 uses index 0.
		int imgIndex = type - 1; //types start at 1		
		
		target.GetComponent<Image>().sprite = abilityAttributeImages[imgIndex];
	}
}
