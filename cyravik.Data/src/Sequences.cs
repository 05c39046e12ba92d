/*
 * Holds a sequence string with an optional numeric id and tracks changes and deletion the same way
 * as the other records here. Equality is derived from a hash of Seq, not from an id.
 */
using System;

namespace cyravik.Data.Dal
{
	public class Sequences
	{
		private bool _isChanged;
		private bool _isDeleted;
		
		private string _seq;
		private int? _sequence_id;
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Sequences()
		{
			_seq = null;
			_sequence_id = null;

		}



		
		public virtual string Seq
		{
			get { return _seq; }
			// Up to 100 characters. Null passes the check, and a longer value throws before the
			// field or the change flag is touched.
			set { if (value != null && value.Length > 100) throw new ArgumentOutOfRangeException( "Invalid value for Seq", value, value.ToString()); _isChanged |= _seq != value; _seq = value; }
		}
		
		public virtual int? SequenceId
		{
			get { return _sequence_id; }
			set { _isChanged |= _sequence_id != value; _sequence_id = value; }
		}
		

		
		public virtual bool IsChanged { get { return _isChanged; } }
		public virtual bool IsDeleted { get { return _isDeleted; } }
		
		public virtual void MarkAsDeleted() 
		{
			_isDeleted = true;
			_isChanged = true;
		}

		/// <summary>
		/// Requires exactly the same runtime type, so subclass instances never compare equal. It
		/// then compares hash codes computed from Seq alone, and SequenceId plays no part.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (this == obj) return true;
			if (obj == null || (obj.GetType() != GetType())) return false;
			
			Sequences equalityCheck = (Sequences) obj;
			
			return(equalityCheck.GetHashCode() == this.GetHashCode());
		}

		public override int GetHashCode()
		{
			return HashCodeHelper.Combine(_seq?.GetHashCode());
		}

	}
}
