/*
 * Serializable PieceJointe subtype that adds no members and is built through its empty
 * parameterless constructor.
 */
using BatMobile.CouchDB.Attachments;
using BatMobile.CouchDB.Document;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Services;
using System;

namespace BatMobile.Skeleton.Model
{
    [Serializable]
    public class OnlinePieceJointe : PieceJointe
    {
        public OnlinePieceJointe()
        {
        }
    }
}
