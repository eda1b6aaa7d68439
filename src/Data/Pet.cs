/*
 * Saved list of the player's pets, written as a short count followed by each pet's own fields, and
 * read back in that order through the hex-string or byte-array wrappers.
 */
#define RELEASE
using System;
using UnityEngine;
using FairyGUI;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;


namespace Data
{
	[Serializable]
	public class Pet
	{
		public List<BasicPet> pets;

		public Pet()
		{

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
			// A null list is written as count 0, so it loads back as an empty list.
			if (pets == null)
			{
				bsw.WriteShort( 0);
			}
			else
			{
				bsw.WriteShort( (short)pets.Count );
				for ( int i = 0; i < pets.Count; ++i )
				{
					pets[i].ToDataSteamWriter( ref bsw );
				}
			}
		}

		public void ToStructReader( ref LanraRel.ByteStreamReader bsr )
		{
			short petCount = bsr.ReadShort();
			// Reading always builds a new list.
			pets = new List<BasicPet>( ( int )petCount );
			for ( int i = 0; i < petCount; ++i )
			{
				BasicPet pet = new BasicPet();
				pet.ToStructReader( ref bsr );
				pets.Add( pet );
			}
		}
	}
}
