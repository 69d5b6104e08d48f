using System;

/// <summary>
/// One potion the hero carries. A new potion is full (MaxCharges) and each use spends one charge.
/// InstanceId tells apart two potions of the same PotionData.
/// </summary>
public class Potion
{
    public PotionData Data { get; private set; }
    public int CurrentCharges { get; private set; }
    public string InstanceId { get; private set; }

    public Potion(PotionData data)
    {
        Data = data;
        CurrentCharges = data.MaxCharges;
        InstanceId = Guid.NewGuid().ToString();
    }

    public bool CanUse()
    {
        return CurrentCharges > 0;
    }

    public void Use()
    {
        CurrentCharges--;
    }
}
