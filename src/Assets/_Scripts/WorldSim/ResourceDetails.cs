/*
 * One city's stock of a resource with its needs and import requests, plus how much of it can be
 * offered for trade.
 */
using System.Collections.Generic;

public class ImportDetails
{
    public string CityId;
    public float AmountRequesting;
    public ResourceId ResourceId;
    public CityDetails CityMakingRequest;
}

public class ResourceDetails
{
    private static float SELLABLE_BUFFER;

    public ResourceId Resource;
    public float CurAmount;
    public float MinRequired;
    public float GeneratedAmount;
    public float TotalNeeded;
    public List<ImportDetails> Imports;

    public float AmountAvailableForTrade
    {
        get
        {
            // Surplus above MinRequired and SELLABLE_BUFFER, never negative: with CurAmount 50,
            // MinRequired 30 and a buffer of 5 it gives 15, and at CurAmount 30 it gives 0.
            float available = CurAmount - MinRequired - SELLABLE_BUFFER;
            if (available <= 0f)
            {
                return 0f;
            }
            return available;
        }
    }

    public ResourceDetails(ResourceId resource, float amount, float min, float generated, float totalNeeded, List<ImportDetails> imports)
    {
        Resource = resource;
        CurAmount = amount;
        MinRequired = min;
        GeneratedAmount = generated;
        Imports = imports;
        TotalNeeded = totalNeeded;
    }
}
