namespace Fendavex.RundownExperiment.Weapons
{
    /// <summary>
    /// Bit flags: 1 is local, 2 is synced, 4 is bullet, 8 is rifle and 16 is shotgun. A combined
    /// value is a type plus a slot, so ShotgunSynced is 16 + 2 = 18.
    /// </summary>
    public enum BaseWeaponType
    {
        /// <summary>
        /// The 'slot name' of local weapon prefabs.
        /// </summary>
        Local = 1,
        /// <summary>
        /// The 'slot name' of synced weapon prefabs.
        /// 
        /// This is synonymous with the 'local' slot name, but that may not be 100% true.
        /// </summary>
        Synced = 2,
        /// <summary>
        /// This is a bullet weapon without the decided type. Why? idk sometimes it contains a bullet weapon that contains both
        /// or a bullet weapon that doesnt contain a WeaponType or SlotType
        /// </summary>
        BulletWeapon = 4,
        /// <summary>
        /// A bullet weapon of a local weapon type.
        /// </summary>
        BulletWeaponLocal = 5,
        /// <summary>
        /// A bullet weapon of a synced weapon type.
        /// </summary>
        BulletWeaponSynced = 6,
        /// <summary>
        /// A rifle weapon.
        /// </summary>
        RifleWeapon = 8,
        /// <summary>
        /// A rifle weapon that is a local weapon type.
        /// </summary>
        RifleWeaponLocal = 9,
        /// <summary>
        /// A rifle weapon that is a synced weapon type.
        /// </summary>
        RifleWeaponSynced = 10,
        /// <summary>
        /// A Shotgun.
        /// </summary>
        Shotgun = 16,
        /// <summary>
        /// The shotgun bit, set in every shotgun type.
        /// </summary>
        ShotgunFlag = Shotgun,
        /// <summary>
        /// A Shotgun that is a local weapon type.
        /// </summary>
        ShotgunLocal = 17,
        /// <summary>
        /// A Shotgun that is a Synced weapon type.
        /// </summary>
        ShotgunSynced = 18
    }
}
