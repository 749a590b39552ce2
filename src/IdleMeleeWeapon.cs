/// <summary>
/// Holds a melee weapon's data, and SetData also puts that data's game sprite on the renderer.
/// </summary>
public class IdleMeleeWeapon : IdleWeapon
{
    private MeleeWeaponData data;

    public MeleeWeaponData Data { get { return data; } set { data = value; } }

    public void SetData(MeleeWeaponData data)
    {
        this.data = data;
        renderer.sprite = data.gameSprite;
    }
}
