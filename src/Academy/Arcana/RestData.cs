/*
 * Plain arcana data: RestData reports is_rest while time stays above zero; LoginArcanaData just
 * carries id, exp and evp.
 */
using UnityEngine;
using System;

namespace Academy.Arcana
{
	public class RestData
	{
		public int id;
		public int time;
		public int default_time;
		public DateTime recover_time;

		public RestData(){}

		public bool is_rest
		{
			get{ return time > 0; }
		}
	}

	public class LoginArcanaData
	{
		public int 	id;
		public int	exp;
		public int	evp;

		public LoginArcanaData(){}
	}
}
