using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Model;
using BatMobile.Utils;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Database.Accessors
{
    /// <summary>
    /// Accesseur de PJs dans la base de données locale.
    /// </summary>
    public static class AttachmentsAccessor
    {
        /// <summary>
        /// Construit une requête SELECT sur les pièces jointes d'une table.
        /// </summary>
        /// <returns>Requête pour SQL (SQLite).</returns>
        /// <param name="table">Table.</param>
        /// <param name="parentIds">Liste d'identifiants.</param>
        /// <param name="singlePj"><c>true</c> pour une table avec PJ, <c>false</c> pour PJs.</param>
        private static string BuildSelectPjsQuery(string table, IEnumerable<string> parentIds, bool singlePj)
        {
            var quotedParentIds = new List<string>();
            foreach (string id in parentIds)
            {
                // Each id is quoted for the IN list with its quotes doubled. A null id becomes ''.
                quotedParentIds.Add($"'{id?.Replace("'", "''")}'");
            }

            // With no ids this yields IN (), which SQLite accepts and which matches no rows.
            string parentIdsClause = string.Join(",", quotedParentIds);
            // The column is the photo member name plus "Blob": Photo gives PhotoBlob and Photos
            // gives PhotosBlob, the same names read back from ClassAttachment.
            string blobName = $"{(singlePj ? Reflex.GetMemberName((ISingleIllustratedDocument doc) => doc.Photo) : Reflex.GetMemberName((IMultiIllustratedDocument doc) => doc.Photos))}Blob";

            // The table name is selected as a literal ClassName, so rows merged by UNION still
            // show their source table. Rows whose blob is '[]' are left out.
            return $"SELECT '{table}' as {nameof(ClassAttachment.ClassName)}, {nameof(ClassAttachment.Id)}, {blobName} FROM {table} WHERE {blobName} != '[]' AND {nameof(ClassAttachment.Id)} IN ({parentIdsClause})";
        }

        /// <summary>
        /// Construit une requête SELECT sur les pièces jointes d'un groupe de tables.
        /// </summary>
        /// <returns>Requête pour SQL (SQLite).</returns>
        /// <param name="classNames">Noms de classes du même type avec PJ(s).</param>
        /// <param name="parentIds">Liste d'identifiants.</param>
        /// <param name="singlePj"><c>true</c> pour une table avec PJ, <c>false</c> pour PJs.</param>
        private static string BuildCompleteSelectPjsQuery(IEnumerable<string> classNames, IEnumerable<string> parentIds, bool singlePj)
        {
            List<string> conditions = classNames.Select(name => BuildSelectPjsQuery(name, parentIds, singlePj)).ToList();
            // Every part selects the same three columns, as UNION requires. With no class names
            // the query string is empty.
            return string.Join(" UNION ", conditions);
        }

        /// <summary>
        /// Get the list of attachments keys contained by a list of given parent ids.
        /// </summary>
        /// <param name="parentIds">List of selected parents ids.</param>
        /// <returns>A list of attachment keys.</returns>
        public static async Task<List<string>> GetDocsAttachmentsAsync(IEnumerable<string> parentIds)
        {
            var res = new List<string>();

            // For null lists don't ask anything
            if (parentIds != null)
            {
                ISerializer serializer = SerializerProvider.GetSerializer();

                // With any other binder nothing is queried, and an empty list is returned.
                if (serializer.Binder is KnownTypesBinder typesBinder)
                {
                    // Filter to get all known illustrated types
                    IEnumerable<Type> illustratedTypes = typesBinder.IllustratedKnownTypes
                                                                    .ToList()
                                                                    .Where(type => !type.Attributes.HasFlag(TypeAttributes.Abstract));
                    // A type that exposes both properties is queried twice, once for each blob
                    // column.
                    IEnumerable<Type> singleIllustratedTypes = illustratedTypes.Where(type => type.GetProperty(Reflex.GetMemberName((ISingleIllustratedDocument doc) => doc.Photo)) != null);
                    IEnumerable<Type> multipleIllustratedTypes = illustratedTypes.Where(type => type.GetProperty(Reflex.GetMemberName((IMultiIllustratedDocument doc) => doc.Photos)) != null);

                    List<string> singleIllustratedClassNames = singleIllustratedTypes.Select(type => type.Name).ToList();
                    List<string> multipleIllustratedClassNames = multipleIllustratedTypes.Select(type => type.Name).ToList();

                    // SQL Query selecting only the blob column of items that have a PJ or PJs
                    string singleIllustratedQuery = BuildCompleteSelectPjsQuery(singleIllustratedClassNames, parentIds, true);
                    IEnumerable<ClassAttachment> singleIllustratedPjs = await UserSpaceDatabaseManager.Instance.QueryNonTable<ClassAttachment>(singleIllustratedQuery).NoSync();
                    foreach (ClassAttachment item in singleIllustratedPjs)
                    {
                        // A single blob holds one attachment. A null result or an empty FileName
                        // adds no key.
                        PieceJointe photo = await serializer.DeserializeFromInternalObjectAsync<PieceJointe>(item.PhotoBlob).NoSync();
                        if (photo != null && !string.IsNullOrEmpty(photo.FileName))
                            res.Add(SingleIllustratedDocumentBase.GetAttachmentKeyFromId(item.Id, photo.FileName));
                    }

                    string multipleIllustratedQuery = BuildCompleteSelectPjsQuery(multipleIllustratedClassNames, parentIds, false);
                    IEnumerable<ClassAttachment> multipleIllustratedPjs = await UserSpaceDatabaseManager.Instance.QueryNonTable<ClassAttachment>(multipleIllustratedQuery).NoSync();
                    foreach (ClassAttachment item in multipleIllustratedPjs)
                    {
                        // A multi blob holds a list. Null or empty lists, and entries without a
                        // FileName, are skipped.
                        List<PieceJointe> photos = await serializer.DeserializeFromInternalObjectAsync<List<PieceJointe>>(item.PhotosBlob).NoSync();
                        if (photos?.Any() == true)
                        {
                            foreach (PieceJointe photo in photos.Where(photo => photo != null && !string.IsNullOrEmpty(photo.FileName)))
                                res.Add(MultiIllustratedDocumentBase.GetAttachmentKeyFromId(item.Id, photo.FileName));
                        }
                    }
                }
            }

            // The result is never null. It is empty when parentIds is null or when the binder is
            // not a KnownTypesBinder.
            return res;
        }
    }
}
