/*
 * Serializable fixed row of 200 WorldData entries.
 */
using System;

[Serializable]
public class WorldArray
{
    public WorldData[] Row = new WorldData[200];
}
