/*
 * Parses text whose first line becomes name. The second line has its spaces removed, is split on
 * commas, and each part is parsed as an int into phrases.
 */
using UnityEngine;

[System.Serializable]
public class Song
{
    public string name;
    public int[] phrases;

    public virtual void Initialize( string text )
    {
        text = text.Replace("\r",string.Empty);
        string[] temp = text.Split( "\n"[0] );
        name = temp[0];
        temp[1] = temp[1].Replace(" ",string.Empty);
        string[] numbers = temp[1].Split( ","[0] );
        phrases = new int[ numbers.Length ];

        for( int i = 0; i < numbers.Length; i++ )
        {
            phrases[ i ] = int.Parse( numbers[ i ] );
        }
    }
}
