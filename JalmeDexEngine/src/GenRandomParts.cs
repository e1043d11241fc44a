/*
 * Hands out indices 0 to partsCount−1 from a move-to-front list, favouring those not picked
 * recently: the pick goes to slot 0 and earlier slots shift back one.
 */
using System;
/// <summary>
/// 平方分块随机
/// 随机一个[0, N*N)的值, 按平方区间确定出现位置,
/// 然后与指针指向的内容交换位置, 并把取出的值放回0号位
/// </summary>

public class GenRandomParts
{
    private static Random random = new Random();
    private int[] parts;
    public int partsCount;
    public int GetRandomParts()
    {
        int randomValue = random.Next(parts.Length * parts.Length);
        int tmp = parts[0];
        for (int i = 0; i < parts.Length; i++)
        {
            var swap = tmp;
            tmp = parts[i];
            parts[i] = swap;
            // Slot i wins when i² ≤ randomValue < (i+1)²: with 4 parts the odds are 1, 3, 5, 7 in
            // 16; [0,1,2,3] with 5 returns 2, leaving [2,0,1,3].
            if ((i + 1) * (i + 1) > randomValue && i * i <= randomValue)
            {
                parts[0] = tmp;
                break;
            }
        }
        return tmp;
    }

    public GenRandomParts(int partsCount)
    {
        if (partsCount < 0)
        {
            partsCount = 4;
        }
        this.partsCount = partsCount;
        parts = new int[partsCount];
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = i;
        }
    }



}
