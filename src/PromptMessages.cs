/*
 * Builds a fixed table that maps each listed GamePrompts value to a Prompt. Each Prompt carries
 * that value's enum name as its string and an integer from 0 to 10. The constructor fills all 87
 * entries at once, so every new instance holds its own full table. Code holding the instance looks
 * prompts up by enum key in promptInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class PromptMessages{

    /// <summary>
    /// Public and writable, so entries can be changed after construction; reading a key that was
    /// never added with the indexer throws KeyNotFoundException.
    /// </summary>
    public Dictionary<GamePrompts, Prompt> promptInfo;

    public PromptMessages()
    {
        // Dictionary.Add throws ArgumentException on a duplicate key, so each GamePrompts value
        // may appear only once in the list below.
        promptInfo = new Dictionary<GamePrompts, Prompt>();
        // Each name comes from ToString on the key, so renaming an enum member also changes the
        // string the Prompt receives.
        promptInfo.Add(GamePrompts.EnterMissionSelection, new Prompt(GamePrompts.EnterMissionSelection.ToString(), 1));
        // Close_Door, Open_Door and Door_Locked share 9 with LockPicking further down; these four
        // are the only entries with 9.
        promptInfo.Add(GamePrompts.Close_Door, new Prompt(GamePrompts.Close_Door.ToString(), 9));
        promptInfo.Add(GamePrompts.Open_Door, new Prompt(GamePrompts.Open_Door.ToString(), 9));
        promptInfo.Add(GamePrompts.Interact, new Prompt(GamePrompts.Interact.ToString(), 1));
        // Cover movement uses 2, the same as examining, semtex placement, cutting, the pager and
        // the grenade entries.
        promptInfo.Add(GamePrompts.Move_around_corner, new Prompt(GamePrompts.Move_around_corner.ToString(), 2));
        promptInfo.Add(GamePrompts.Switch_Cover, new Prompt(GamePrompts.Switch_Cover.ToString(), 2));
        promptInfo.Add(GamePrompts.Door_Locked, new Prompt(GamePrompts.Door_Locked.ToString(), 9));
        // The keypad pair differ, with 8 for cracking and 7 for entering a number, the same split
        // as ElevatorButtonPanel and ElevatorCallElevator below.
        promptInfo.Add(GamePrompts.CrackSecurityKeyPad, new Prompt(GamePrompts.CrackSecurityKeyPad.ToString(), 8));
        promptInfo.Add(GamePrompts.EnterSecurityKeyPadNumber, new Prompt(GamePrompts.EnterSecurityKeyPadNumber.ToString(), 7));
        promptInfo.Add(GamePrompts.SwitchLight, new Prompt(GamePrompts.SwitchLight.ToString(), 5));
        promptInfo.Add(GamePrompts.ReadObject, new Prompt(GamePrompts.ReadObject.ToString(), 3));
        promptInfo.Add(GamePrompts.ExamineObject, new Prompt(GamePrompts.ExamineObject.ToString(), 2));
        promptInfo.Add(GamePrompts.PlaceSemtex, new Prompt(GamePrompts.PlaceSemtex.ToString(), 2));
        promptInfo.Add(GamePrompts.CutOpen, new Prompt(GamePrompts.CutOpen.ToString(), 2));
        // All three alarm actions use 6, and no other entry does.
        promptInfo.Add(GamePrompts.AlarmActivate, new Prompt(GamePrompts.AlarmActivate.ToString(), 6));
        promptInfo.Add(GamePrompts.AlarmDeactivate, new Prompt(GamePrompts.AlarmDeactivate.ToString(), 6));
        promptInfo.Add(GamePrompts.AlarmSabotage, new Prompt(GamePrompts.AlarmSabotage.ToString(), 6));
        // Both takedowns use 1, like EnterMissionSelection and Interact; these four are the only
        // entries with 1.
        promptInfo.Add(GamePrompts.NonlethalTakedown, new Prompt(GamePrompts.NonlethalTakedown.ToString(), 1));
        promptInfo.Add(GamePrompts.LethalTakedown, new Prompt(GamePrompts.LethalTakedown.ToString(), 1));
        promptInfo.Add(GamePrompts.TalkToNPC, new Prompt(GamePrompts.TalkToNPC.ToString(), 8));
        // The modem, rootkit, PC login, e-mail and LevelTransition entries use 5. So do
        // SwitchLight above and EndMission, CameraTag, Save, Checkpoint and Objective below.
        promptInfo.Add(GamePrompts.AddRemoteModem, new Prompt(GamePrompts.AddRemoteModem.ToString(), 5));
        promptInfo.Add(GamePrompts.InstallRootkit, new Prompt(GamePrompts.InstallRootkit.ToString(), 5));
        promptInfo.Add(GamePrompts.RemoveRemoteModem, new Prompt(GamePrompts.RemoveRemoteModem.ToString(), 5));
        promptInfo.Add(GamePrompts.LogIn_PC, new Prompt(GamePrompts.LogIn_PC.ToString(), 5));
        promptInfo.Add(GamePrompts.ReadEmail, new Prompt(GamePrompts.ReadEmail.ToString(), 5));
        promptInfo.Add(GamePrompts.LevelTransition, new Prompt(GamePrompts.LevelTransition.ToString(), 5));
        // Pickup entries mostly use 0, but PickableWeapon and PickableRemoteModem use 4, and the
        // pager and grenade pickups use 2.
        promptInfo.Add(GamePrompts.PickableAmmo, new Prompt(GamePrompts.PickableAmmo.ToString(), 0));
        promptInfo.Add(GamePrompts.PickableHealth, new Prompt(GamePrompts.PickableHealth.ToString(), 0));
        promptInfo.Add(GamePrompts.PickableWeapon, new Prompt(GamePrompts.PickableWeapon.ToString(), 4));
        promptInfo.Add(GamePrompts.PickableRemoteModem, new Prompt(GamePrompts.PickableRemoteModem.ToString(), 4));
        promptInfo.Add(GamePrompts.PickableSemtex, new Prompt(GamePrompts.PickableSemtex.ToString(), 0));
        promptInfo.Add(GamePrompts.PickableWrench, new Prompt(GamePrompts.PickableWrench.ToString(), 0));
        promptInfo.Add(GamePrompts.IntelPickup, new Prompt(GamePrompts.IntelPickup.ToString(), 0));
        promptInfo.Add(GamePrompts.DossierPickup, new Prompt(GamePrompts.DossierPickup.ToString(), 0));
        promptInfo.Add(GamePrompts.PagerPickUp, new Prompt(GamePrompts.PagerPickUp.ToString(), 2));
        promptInfo.Add(GamePrompts.PickableGrenadeFlashbang, new Prompt(GamePrompts.PickableGrenadeFlashbang.ToString(), 2));
        promptInfo.Add(GamePrompts.PickableGrenadeFrag, new Prompt(GamePrompts.PickableGrenadeFrag.ToString(), 2));
        promptInfo.Add(GamePrompts.PickableGrenadeKnockoutGas, new Prompt(GamePrompts.PickableGrenadeKnockoutGas.ToString(), 2));
        promptInfo.Add(GamePrompts.PickableGrenadeNerveGas, new Prompt(GamePrompts.PickableGrenadeNerveGas.ToString(), 2));
        promptInfo.Add(GamePrompts.EndMission, new Prompt(GamePrompts.EndMission.ToString(), 5));
        // Vault and Mantle are the only entries with 10, the highest value in the table.
        promptInfo.Add(GamePrompts.Vault, new Prompt(GamePrompts.Vault.ToString(), 10));
        promptInfo.Add(GamePrompts.Mantle, new Prompt(GamePrompts.Mantle.ToString(), 10));
        promptInfo.Add(GamePrompts.ElevatorButtonPanel, new Prompt(GamePrompts.ElevatorButtonPanel.ToString(), 8));
        promptInfo.Add(GamePrompts.ElevatorCallElevator, new Prompt(GamePrompts.ElevatorCallElevator.ToString(), 7));
        promptInfo.Add(GamePrompts.LockPicking, new Prompt(GamePrompts.LockPicking.ToString(), 9));
        // LockPickingPressFire uses 0 while LockPicking uses 9, so the two lock picking prompts
        // carry different values.
        promptInfo.Add(GamePrompts.LockPickingPressFire, new Prompt(GamePrompts.LockPickingPressFire.ToString(), 0));
        // The magazine and attachment actions share 4 with the weapon and remote modem pickups.
        promptInfo.Add(GamePrompts.WeaponMagazine_Load, new Prompt(GamePrompts.WeaponMagazine_Load.ToString(), 4));
        promptInfo.Add(GamePrompts.WeaponMagazine_Drop, new Prompt(GamePrompts.WeaponMagazine_Drop.ToString(), 4));
        promptInfo.Add(GamePrompts.AddAttachment, new Prompt(GamePrompts.AddAttachment.ToString(), 4));
        promptInfo.Add(GamePrompts.RemoveAttachment, new Prompt(GamePrompts.RemoveAttachment.ToString(), 4));
        promptInfo.Add(GamePrompts.CameraTag, new Prompt(GamePrompts.CameraTag.ToString(), 5));
        // In the remaining entries most use 0, while Save, Checkpoint and Objective use 5.
        promptInfo.Add(GamePrompts.Weapon, new Prompt(GamePrompts.Weapon.ToString(), 0));
        promptInfo.Add(GamePrompts.Email, new Prompt(GamePrompts.Email.ToString(), 0));
        // Book through Postit, and Ammo below them, use 3, the same value as ReadObject above.
        promptInfo.Add(GamePrompts.Book, new Prompt(GamePrompts.Book.ToString(), 3));
        promptInfo.Add(GamePrompts.Dotmatrix, new Prompt(GamePrompts.Dotmatrix.ToString(), 3));
        promptInfo.Add(GamePrompts.Folder, new Prompt(GamePrompts.Folder.ToString(), 3));
        promptInfo.Add(GamePrompts.FileFolderOpen, new Prompt(GamePrompts.FileFolderOpen.ToString(), 3));
        promptInfo.Add(GamePrompts.Letter, new Prompt(GamePrompts.Letter.ToString(), 3));
        promptInfo.Add(GamePrompts.Newspaper, new Prompt(GamePrompts.Newspaper.ToString(), 3));
        promptInfo.Add(GamePrompts.NewspaperFolded, new Prompt(GamePrompts.NewspaperFolded.ToString(), 3));
        promptInfo.Add(GamePrompts.Notepad, new Prompt(GamePrompts.Notepad.ToString(), 3));
        promptInfo.Add(GamePrompts.PaperSingle, new Prompt(GamePrompts.PaperSingle.ToString(), 3));
        promptInfo.Add(GamePrompts.Postit, new Prompt(GamePrompts.Postit.ToString(), 3));
        promptInfo.Add(GamePrompts.Ammo, new Prompt(GamePrompts.Ammo.ToString(), 3));
        // Health uses 0, while Ammo just above uses 3.
        promptInfo.Add(GamePrompts.Health, new Prompt(GamePrompts.Health.ToString(), 0));
        promptInfo.Add(GamePrompts.Grenade, new Prompt(GamePrompts.Grenade.ToString(), 0));
        promptInfo.Add(GamePrompts.Modem, new Prompt(GamePrompts.Modem.ToString(), 0));
        promptInfo.Add(GamePrompts.Semtex, new Prompt(GamePrompts.Semtex.ToString(), 0));
        promptInfo.Add(GamePrompts.DossierBribe, new Prompt(GamePrompts.DossierBribe.ToString(), 0));
        promptInfo.Add(GamePrompts.DossierHealth, new Prompt(GamePrompts.DossierHealth.ToString(), 0));
        promptInfo.Add(GamePrompts.DossierAmmo, new Prompt(GamePrompts.DossierAmmo.ToString(), 0));
        promptInfo.Add(GamePrompts.DossierSocEng, new Prompt(GamePrompts.DossierSocEng.ToString(), 0));
        promptInfo.Add(GamePrompts.DossierCleaner, new Prompt(GamePrompts.DossierCleaner.ToString(), 0));
        promptInfo.Add(GamePrompts.Wrench, new Prompt(GamePrompts.Wrench.ToString(), 0));
        // The media kinds CD, Cassette, VHS, MD and Floppy all use 0.
        promptInfo.Add(GamePrompts.CD, new Prompt(GamePrompts.CD.ToString(), 0));
        promptInfo.Add(GamePrompts.Cassette, new Prompt(GamePrompts.Cassette.ToString(), 0));
        promptInfo.Add(GamePrompts.VHS, new Prompt(GamePrompts.VHS.ToString(), 0));
        promptInfo.Add(GamePrompts.MD, new Prompt(GamePrompts.MD.ToString(), 0));
        promptInfo.Add(GamePrompts.Floppy, new Prompt(GamePrompts.Floppy.ToString(), 0));
        promptInfo.Add(GamePrompts.Save, new Prompt(GamePrompts.Save.ToString(), 5));
        promptInfo.Add(GamePrompts.Checkpoint, new Prompt(GamePrompts.Checkpoint.ToString(), 5));
        promptInfo.Add(GamePrompts.Objective, new Prompt(GamePrompts.Objective.ToString(), 5));
        // Pager and the four grenade kinds use 2, matching PagerPickUp and the PickableGrenade
        // entries above.
        promptInfo.Add(GamePrompts.Pager, new Prompt(GamePrompts.Pager.ToString(), 2));
        promptInfo.Add(GamePrompts.FragGrenade, new Prompt(GamePrompts.FragGrenade.ToString(), 2));
        promptInfo.Add(GamePrompts.FlashbangGrenade, new Prompt(GamePrompts.FlashbangGrenade.ToString(), 2));
        promptInfo.Add(GamePrompts.KnockoutGasGrenade, new Prompt(GamePrompts.KnockoutGasGrenade.ToString(), 2));
        promptInfo.Add(GamePrompts.NerveGasGrenade, new Prompt(GamePrompts.NerveGasGrenade.ToString(), 2));
    }
}
