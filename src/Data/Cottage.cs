/*
 * Keeps the player's scenes with the current and previous scene ids, and saves them. NewCountry
 * adds a scene, starts its gold timer and checks its pet. LoadData restarts the timers of all
 * scenes and belongs after ToStructReader, which builds fresh Country objects. Because the list is
 * replaced on load, old Country timers find a different object under their id and remove
 * themselves.
 */
using System;
using System.Collections.Generic;


namespace Data
{
    [Serializable]
    public class Cottage
    {
        public int current;
        public int prev;
        private List<Country> countries;

        public Cottage()
        {
            // A new cottage starts at scene 1 with no previous scene.
            current = 1;
            prev = 0;
            countries = new List<Country>();
        }

        public void LoadData()
        {
            for ( int i = 0; i < countries.Count; ++i )
            {
                countries[i].LoadData();
            }
        }

        public void NewCountry( int countryId )
        {
            Country country = new Country( countryId );
            countries.Add( country );
            country.LoadData();
            // A scene created at level 0 can open its pet at once if the pet's unlock level
            // allows.
            country.CheckPetUnlock();
        }

        public Country GetCountry( int countryId )
        {
            // Null when no scene has the id; CollectGold needs the id to exist.
            return countries.Find( x => x.countryId == countryId );
        }

        public List<Country> GetCountries()
        {
            return countries;
        }

        public bool CollectGold( int countryId )
        {
            return GetCountry( countryId ).TryCollect();
        }

        public void ToDataSteam( ref string result )
        {
            LanraRel.ByteStreamWriter bs = new LanraRel.ByteStreamWriter();
            ToDataSteamWriter( ref bs );
            result = Utility.ToHexString( bs.GetBuffer() );
            bs.Dispose();
        }

        public void ToStruct( byte[] data )
        {
            LanraRel.ByteStreamReader bs = new LanraRel.ByteStreamReader( data );
            ToStructReader( ref bs );
            bs.Dispose();
        }

        public void ToDataSteamWriter( ref LanraRel.ByteStreamWriter bsw )
        {
            bsw.WriteInt( current );
            bsw.WriteInt( prev );
            bsw.WriteShort( ( short )countries.Count );
            for ( int i = 0; i < countries.Count; ++i )
            {
                countries[i].ToDataSteamWriter( ref bsw );
            }
        }

        public void ToStructReader( ref LanraRel.ByteStreamReader bsr )
        {
            current = bsr.ReadInt();
            prev = bsr.ReadInt();
            short countryCount = bsr.ReadShort();
            countries = new List<Country>( ( int )countryCount );
            for ( int i = 0; i < countryCount; ++i )
            {
                Country country = new Country();
                country.ToStructReader( ref bsr );
                countries.Add( country );
            }
        }
    }
}
