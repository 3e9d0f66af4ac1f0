/*
 * Stores and loads geometry nodes and their attached records through parameterised SQL, run by the
 * base repository's ExecuteDBQuery and ExecuteDBNonQuery. Each save method treats ID -1 as
 * "insert": it draws a new id, writes the row or node, then writes the child records and links
 * each one under the parent. Any other ID updates in place, after the parent's old links of the
 * affected kinds are cleared. Saving and loading both recurse through combis, optionals and
 * geometries, resolving sibling repositories from Locator on every call. RepositoryStorage is
 * shared state: loaders read its cache and flags, and luminaire-case geometries are recorded in
 * its TempIdTable on both paths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using ComLib.Arguments;
using Structure.StructUtils;
using StructureEnums;
using PhotometrySuite.Core.Structure;
using PhotometryEnums;
using Dial.Data.OleDatabases;
using DBI;

namespace Structure.Repositories
{
    /// <summary>
    /// Holds no fields of its own. Every method gets its collaborators from Locator and its shared
    /// state from RepositoryStorage, and runs its SQL through the helpers inherited from
    /// DataRepository.
    /// </summary>
    internal class GeometryRepository : DataRepository
    {
        /// <summary>
        /// Passes the DBI instance to DataRepository, whose query helpers every method below uses.
        /// </summary>
        public GeometryRepository(DBI.DBI dbi) : base(dbi)
        {
        }

        /// <summary>
        /// Saves a Geometry to the database.
        /// </summary>
        /// <param name="geo">Geometry-Object to save</param>
        /// <param name="transaction"></param>
        public int SaveGeometry(Geometry geo, bool transaction)
        {
            // Collaborators are resolved on each call. StructureRepository supplies nodes, links
            // and information lists; FileRepository and PhotometryRepository write the attached
            // files and photometry records; RepositoryStorage holds the temporary id table that is
            // filled at the end of both branches.
            StructureRepository structRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRep = Locator.Resolve<FileRepository>();
            PhotometryRepository photoRepo = Locator.Resolve<PhotometryRepository>();
            var repoStorage = Locator.Resolve<RepositoryStorage>();

            // A sub-type of -1 aborts before anything is written, so this failure never leaves a
            // half-created node behind.
            int tempNodeSubType = geo.NodeSubType;
            if (tempNodeSubType == -1)
                throw new Exception("NodeSubType unknown");

            // Node erzeugen, ID holen

            // Wenn Geometrie noch Id -1 hat, dann muss eine neue Id gezogen werden
            if (geo.ID == -1)
            {
                // ID -1 means the geometry has no node yet. A node of type Geometry is created
                // with the object's sub-type, and its id becomes the parent of every link written
                // in this branch; nothing in this branch deletes links.
                int newId = structRepo.CreateNewNode((int)NodeTypes.Geometry, tempNodeSubType, string.Empty, transaction);

                // GeoData

                if (geo.GeoData != null)
                {
                    // Resetting GeoData.ID sends SaveGeometryData down its insert path. The new
                    // node therefore gets its own Geometry row instead of sharing the row the data
                    // object was loaded from.
                    geo.GeoData.ID = -1;
                    int geoDataId = SaveGeometryData(geo.GeoData, transaction);
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, geoDataId, TableNames.Geometry);
                }

                // geo.ID takes the new id only after GeoData is linked. The information lists
                // below are saved from the object alone, so the object must already carry the node
                // id when they run.
                geo.ID = newId;
                structRepo.SaveInformationList(geo, transaction);
                structRepo.SaveLangDepInfoList(geo, transaction);

                // Geo Modifier speichern und extra verlinken

                int modX = -1;
                int modY = -1;
                int modZ = -1;

                // Each present modifier is saved with its axis number: 1 for ModX, 2 for ModY, 3
                // for ModZ. GetGeometryModificationList uses that stored number to put the
                // modifier back on the right property. The modifier's ID is not reset, so one that
                // already has an id is updated and then linked to the new node.
                if (null != geo.ModX)
                {
                    modX = SaveGeometryModification(geo.ModX, 1, transaction);
                }

                if (null != geo.ModY)
                {
                    modY = SaveGeometryModification(geo.ModY, 2, transaction);
                }

                if (null != geo.ModZ)
                {
                    modZ = SaveGeometryModification(geo.ModZ, 3, transaction);
                }

                // A value of -1 remains only when the modifier was null, so an absent axis gets no
                // link.
                if (modX != -1)
                {
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, modX, TableNames.GeometryModification);
                }
                if (modY != -1)
                {
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, modY, TableNames.GeometryModification);
                }
                if (modZ != -1)
                {
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, modZ, TableNames.GeometryModification);
                }

                // Geometry-Files
                foreach (File file in geo.Files.Where(file => file != null))
                {
                    // Null entries were filtered out by the Where clause. Each remaining file gets
                    // ID -1 so that SaveFile stores it as a new record, and the returned id is
                    // linked with the Node table as its child table.
                    file.ID = -1;
                    int fileGeoID = fileRep.SaveFile(file, transaction);
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, fileGeoID, TableNames.Node);
                }

                // Photometric geometries carry three further kinds of child record. Each kind is
                // linked under its own table name, which is what the loaders later filter on.
                if (geo is PhotometricGeometry)
                {
                    PhotometricGeometry photoGeo = (PhotometricGeometry)geo;

                    // PhotometryData
                    if (photoGeo.PhotoData != null)
                    {
                        // For a new geometry, photometry data is always inserted fresh, the same
                        // way GeoData is above.
                        photoGeo.PhotoData.ID = -1;
                        int photoDataId = photoRepo.SavePhotometryData(photoGeo.PhotoData, transaction);
                        structRepo.CreateLinkIfNotExists(newId, TableNames.Node, photoDataId, TableNames.PhotometryData);
                    }

                    // PhotometryHeightLEO
                    if (null != photoGeo.CHeights)
                    {
                        // Height records are shared by value. CheckGeometryHeightLEOInDB looks for
                        // a row with all four heights identical, and a new row is inserted only
                        // when that lookup returns -1. Example: if heights 1.0, 1.0, 0.5, 0.5 are
                        // already stored under id 12, the node is linked to 12 and no row is
                        // added. CHeights.ID is left unchanged in that case.
                        int oldId = CheckGeometryHeightLEOInDB(photoGeo.CHeights, transaction);
                        if (oldId == -1)
                        {
                            photoGeo.CHeights.ID = -1;
                            oldId = SaveGeometryHeightLEO(photoGeo.CHeights, transaction);
                        }
                        structRepo.CreateLinkIfNotExists(newId, TableNames.Node, oldId, TableNames.GeometryHeightLightEmittingObject);
                    }
                    // Photometry-MF
                    if (null != photoGeo.PhotometryMFs)
                    {
                        foreach (PhotometryMF photoMF in photoGeo.PhotometryMFs)
                        {
                            // Maintenance-factor records are reused the same way: a matching
                            // record's id is linked, and only when there is none is the object
                            // inserted with ID -1.
                            int oldId = photoRepo.CheckPhotometryMFInDB(photoMF, transaction);
                            if (oldId == -1)
                            {
                                photoMF.ID = -1;
                                oldId = photoRepo.SavePhotometryMF(photoMF, transaction);
                            }
                            structRepo.CreateLinkIfNotExists(newId, TableNames.Node, oldId, TableNames.LightEmittingObjMF);
                        }
                    }
                }
                // Nur interessant für Luminaire-Cases.
                if (geo.NodeSubType == 4 && null != geo.Parent && geo.Parent.NodeSubType == 4)
                    repoStorage.TempIdTable.Add(geo, geo.Parent);

                // Neue ID zurückgeben
                return newId;
            }

            // Bereits vorhandene Geometrie
            int id = geo.ID;

            // GeoData

            if (geo.GeoData != null)
            {
                // The geometry already exists, so its node keeps its id. The GeoData row is
                // written (updated if it has an id, inserted if its ID is -1), the node's old
                // Geometry-table link is removed, and the returned id is linked in its place.
                int geoDataId = SaveGeometryData(geo.GeoData, transaction);
                structRepo.DeleteLinkByChildType(id, (int)TableNames.Geometry, transaction);
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, geoDataId, TableNames.Geometry);
            }

            // Information, language-dependent and node links are all dropped before the two lists
            // are saved again. The stored lists are therefore rebuilt from the object's current
            // content rather than added to.
            structRepo.DeleteAllInfoLinks(id, transaction);
            structRepo.DeleteAllLangDepInfoLinks(id, transaction);
            structRepo.DeleteAllNodeLinks(id, transaction);
            structRepo.SaveInformationList(geo, transaction);
            structRepo.SaveLangDepInfoList(geo, transaction);

            // Geo Modifier speichern und extra verlinken

            structRepo.DeleteLinkByChildType(id, (int)TableNames.GeometryModification, transaction);

            // Axes are handled as for a new geometry. Every GeometryModification link was removed
            // just above, so only the modifiers present now end up linked.
            int modX1 = -1;
            int modY1 = -1;
            int modZ1 = -1;

            if (null != geo.ModX)
            {
                modX1 = SaveGeometryModification(geo.ModX, 1, transaction);
            }

            if (null != geo.ModY)
            {
                modY1 = SaveGeometryModification(geo.ModY, 2, transaction);
            }

            if (null != geo.ModZ)
            {
                modZ1 = SaveGeometryModification(geo.ModZ, 3, transaction);
            }

            if (modX1 != -1)
            {
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, modX1, TableNames.GeometryModification);
            }
            if (modY1 != -1)
            {
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, modY1, TableNames.GeometryModification);
            }
            if (modZ1 != -1)
            {
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, modZ1, TableNames.GeometryModification);
            }

            // Files here go through SaveFileList with the node id, instead of the per-file insert
            // loop used for new geometries.
            fileRep.SaveFileList(geo.ID, geo.Files, transaction);


            // Photometric Geometry
            if (geo is PhotometricGeometry)
            {
                PhotometricGeometry photoGeo = (PhotometricGeometry)geo;

                if (photoGeo.PhotoData != null)
                {
                    // PhotoData keeps its ID on this path, so SavePhotometryData receives the
                    // stored id, and the link is created only if it is missing.
                    int photoDataId = photoRepo.SavePhotometryData(photoGeo.PhotoData, transaction);
                    structRepo.CreateLinkIfNotExists(id, TableNames.Node, photoDataId, TableNames.PhotometryData);
                }

                // Height and maintenance-factor links are removed first and then recreated from
                // the current object. A null CHeights or an empty PhotometryMFs therefore leaves
                // the node with no link of that kind.
                structRepo.DeleteLinkByChildType(geo.ID, (int)TableNames.GeometryHeightLightEmittingObject, transaction);
                if (null != photoGeo.CHeights)
                {
                    // The same lookup-before-insert as in the new branch, so identical heights
                    // keep resolving to one shared row.
                    int oldId = CheckGeometryHeightLEOInDB(photoGeo.CHeights, transaction);
                    if (oldId == -1)
                    {
                        photoGeo.CHeights.ID = -1;
                        oldId = SaveGeometryHeightLEO(photoGeo.CHeights, transaction);
                    }
                    structRepo.CreateLinkIfNotExists(id, TableNames.Node, oldId, TableNames.GeometryHeightLightEmittingObject);
                }
                structRepo.DeleteLinkByChildType(geo.ID, (int)TableNames.LightEmittingObjMF, transaction);
                if (null != photoGeo.PhotometryMFs)
                {
                    foreach (PhotometryMF photoMF in photoGeo.PhotometryMFs)
                    {
                        int oldId = photoRepo.CheckPhotometryMFInDB(photoMF, transaction);
                        if (oldId == -1)
                        {
                            photoMF.ID = -1;
                            oldId = photoRepo.SavePhotometryMF(photoMF, transaction);
                        }
                        structRepo.CreateLinkIfNotExists(id, TableNames.Node, oldId, TableNames.LightEmittingObjMF);
                    }
                }
            }

            // Nur interessant für Luminaire-Cases.
            if (geo.NodeSubType == 4 && null != geo.Parent && geo.Parent.NodeSubType == 4)
                repoStorage.TempIdTable.Add(geo, geo.Parent);

            // Vorhandene ID zurückgeben
            return id;

        }

        /// <summary>
        /// saves a GeometryCombi to the database.
        ///</summary>
        /// <param name="geoCombi">GeomtryCombi-Object to save</param>
        /// <param name="transaction"></param>
        public int SaveGeometryCombi(GeometryCombi geoCombi, bool transaction)
        {
            // Combis are saved recursively: each child list goes through its own save method, and
            // the id each call returns is linked under this combi's node.
            StructureRepository structRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRep = Locator.Resolve<FileRepository>();

            // ID -1 creates a GeometryCombi node with sub-type 0. Combis have no sub-type check
            // before the node is created.
            if (geoCombi.ID == -1)
            {
                int newId = structRepo.CreateNewNode((int)NodeTypes.GeometryCombi, 0, string.Empty, transaction);

                geoCombi.ID = newId;
                // The new node's node links are cleared before any child is linked, so every node
                // link it has afterwards comes from this save.
                structRepo.DeleteAllNodeLinks(geoCombi.ID, transaction);
                structRepo.SaveInformationList(geoCombi, transaction);
                structRepo.SaveLangDepInfoList(geoCombi, transaction);

                // Geo Modifier speichern und extra verlinken
                int modX = -1;
                int modY = -1;
                int modZ = -1;

                if (null != geoCombi.ModX)
                {
                    // Modifiers are stored with axis 1, 2 or 3 and linked only when present,
                    // exactly as in SaveGeometry.
                    modX = SaveGeometryModification(geoCombi.ModX, 1, transaction);
                }

                if (null != geoCombi.ModY)
                {
                    modY = SaveGeometryModification(geoCombi.ModY, 2, transaction);
                }

                if (null != geoCombi.ModZ)
                {
                    modZ = SaveGeometryModification(geoCombi.ModZ, 3, transaction);
                }

                if (modX != -1)
                {
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, modX, TableNames.GeometryModification);
                }
                if (modY != -1)
                {
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, modY, TableNames.GeometryModification);
                }
                if (modZ != -1)
                {
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, modZ, TableNames.GeometryModification);
                }

                // Child lists are saved in a fixed order: combi optionals, nested combis,
                // optionals, geometries, then files, each linked with the Node table as child
                // table. Combi optionals and nested combis call back into SaveGeometryCombi, so
                // the recursion ends only where those lists are empty.
                foreach (GeometryCombiOptional geoCombiOpt in geoCombi.GeometryCombiOptionals)
                {
                    int geoID = SaveGeometryCombiOptional(geoCombiOpt, transaction);
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, geoID, TableNames.Node);
                }

                foreach (GeometryCombi geoCo in geoCombi.GeometryCombis)
                {
                    int geoID = SaveGeometryCombi(geoCo, transaction);
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, geoID, TableNames.Node);
                }

                foreach (GeometryOptional geoOpt in geoCombi.GeometryOptionals)
                {
                    int geoID = SaveGeometryOptional(geoOpt, transaction);
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, geoID, TableNames.Node);

                }
                foreach (Geometry geo in geoCombi.Geometries)
                {
                    int geoID;
                    // Geometries flagged LinkOnly are not written again; their existing ID is
                    // linked instead. GetGeometryList marks loaded modules, filters and lamps this
                    // way. A LinkOnly geometry whose ID is still -1 gets no link.
                    if (true != geo.LinkOnly)
                    {
                        geoID = SaveGeometry(geo, transaction);
                    }
                    else
                    {
                        geoID = geo.ID;
                    }
                    if (geoID != -1)
                    {
                        structRepo.CreateLinkIfNotExists(newId, TableNames.Node, geoID, TableNames.Node);
                    }
                }

                foreach (File file in geoCombi.Files)
                {
                    // Every file gets ID -1, so it is inserted as a new record and then linked
                    // under the combi.
                    file.ID = -1;
                    int fileGeoC = fileRep.SaveFile(file, transaction);
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, fileGeoC, TableNames.Node);
                }

                return newId;
            }

            // The combi already exists. Its information lists are cleared and saved again, and
            // then all node links are dropped so that the loops below can rebuild them.
            // DeleteAllNodeLinks has to run before those loops, or the child links they create
            // would be removed again.
            int id = geoCombi.ID;
            structRepo.DeleteAllInfoLinks(geoCombi.ID, transaction);
            structRepo.DeleteAllLangDepInfoLinks(geoCombi.ID, transaction);
            structRepo.SaveInformationList(geoCombi, transaction);
            structRepo.SaveLangDepInfoList(geoCombi, transaction);
            structRepo.DeleteAllNodeLinks(geoCombi.ID, transaction);

            // Geo Modifier speichern und extra verlinken
            structRepo.DeleteLinkByChildType(id, (int)TableNames.GeometryModification, transaction);
            // Modifier links were cleared just before this, so each axis present now is saved and
            // linked once more.
            int modX1 = -1;
            int modY1 = -1;
            int modZ1 = -1;

            if (null != geoCombi.ModX)
            {
                modX1 = SaveGeometryModification(geoCombi.ModX, 1, transaction);
            }

            if (null != geoCombi.ModY)
            {
                modY1 = SaveGeometryModification(geoCombi.ModY, 2, transaction);
            }

            if (null != geoCombi.ModZ)
            {
                modZ1 = SaveGeometryModification(geoCombi.ModZ, 3, transaction);
            }

            if (modX1 != -1)
            {
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, modX1, TableNames.GeometryModification);
            }
            if (modY1 != -1)
            {
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, modY1, TableNames.GeometryModification);
            }
            if (modZ1 != -1)
            {
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, modZ1, TableNames.GeometryModification);
            }

            // Children saved before no longer have ID -1, so they take their own update path; new
            // children are inserted. In either case the returned id is linked again, because the
            // node links were cleared above.
            foreach (GeometryCombiOptional geoCombiOpt in geoCombi.GeometryCombiOptionals)
            {
                int geoID = SaveGeometryCombiOptional(geoCombiOpt, transaction);
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, geoID, TableNames.Node);
            }

            foreach (GeometryCombi geoCo in geoCombi.GeometryCombis)
            {
                int geoID = SaveGeometryCombi(geoCo, transaction);
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, geoID, TableNames.Node);
            }

            foreach (GeometryOptional geoOpt in geoCombi.GeometryOptionals)
            {
                int geoID = SaveGeometryOptional(geoOpt, transaction);
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, geoID, TableNames.Node);
            }

            foreach (Geometry geo in geoCombi.Geometries)
            {
                int geoID;
                // LinkOnly geometries are linked by their stored id here as well; a LinkOnly
                // geometry with ID -1 is skipped.
                if (true != geo.LinkOnly)
                {
                    geoID = SaveGeometry(geo, transaction);
                }
                else
                {
                    geoID = geo.ID;
                }
                if (geoID != -1)
                {
                    structRepo.CreateLinkIfNotExists(id, TableNames.Node, geoID, TableNames.Node);
                }
            }

            // Files are handled by SaveFileList using the combi's id.
            fileRep.SaveFileList(geoCombi.ID, geoCombi.Files, transaction);

            // geoCombi.ID equals id here: id was read from it before any call, and nothing on this
            // path reassigns it.
            return geoCombi.ID;
        }

        /// <summary>
        /// saves a GeometryCombiOptional to the database.
        ///</summary>
        /// <param name="geoCombiOpt">GeometryCombiOptional-Object to save</param>
        /// <param name="transaction"></param>
        public int SaveGeometryCombiOptional(GeometryCombiOptional geoCombiOpt, bool transaction)
        {
            // A combi optional holds only combis and files. Its save follows SaveGeometryCombi's
            // pattern for those two lists.
            StructureRepository structRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRep = Locator.Resolve<FileRepository>();

            int id;

            if (geoCombiOpt.ID == -1)
            {
                // Creates a new GeometryCombiOptional node with sub-type 0. Its id is written back
                // to the object before the information lists are saved from it.
                int newId = structRepo.CreateNewNode((int)NodeTypes.GeometryCombiOptional, 0, string.Empty, transaction);

                geoCombiOpt.ID = newId;
                structRepo.DeleteAllNodeLinks(geoCombiOpt.ID, transaction);
                structRepo.SaveInformationList(geoCombiOpt, transaction);
                structRepo.SaveLangDepInfoList(geoCombiOpt, transaction);

                foreach (GeometryCombi combi in geoCombiOpt.GeometryCombis)
                {
                    // Each nested combi goes through SaveGeometryCombi, which can come back here
                    // through its own GeometryCombiOptionals.
                    int geoCombiId = SaveGeometryCombi(combi, transaction);
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, geoCombiId, TableNames.Node);
                }

                foreach (File file in geoCombiOpt.Files)
                {
                    // Files get ID -1 and are inserted as new records.
                    file.ID = -1;
                    int fileGeoCOpt = fileRep.SaveFile(file, transaction);
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, fileGeoCOpt, TableNames.Node);
                }

                return newId;
            }

            // The combi optional already exists. Its node links are cleared and its information
            // lists saved again, and then the combis and files are linked afresh.
            id = geoCombiOpt.ID;
            structRepo.DeleteAllNodeLinks(geoCombiOpt.ID, transaction);
            structRepo.SaveInformationList(geoCombiOpt, transaction);
            structRepo.SaveLangDepInfoList(geoCombiOpt, transaction);

            foreach (GeometryCombi combi in geoCombiOpt.GeometryCombis)
            {
                int geoCombiId = SaveGeometryCombi(combi, transaction);
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, geoCombiId, TableNames.Node);
            }

            foreach (File file in geoCombiOpt.Files)
            {
                // On every save of an existing combi optional, the files are inserted again as new
                // records, because each gets ID -1 before SaveFile. The earlier file links were
                // dropped with the node links above.
                file.ID = -1;
                int fileGeoCOpt = fileRep.SaveFile(file, transaction);
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, fileGeoCOpt, TableNames.Node);
            }

            return id;
        }

        /// <summary>
        /// saves a GeometryOptional to the database.
        ///</summary>
        /// <param name="geoOpt">GeometryOptional-Object to save</param>
        /// <param name="transaction"></param>
        public int SaveGeometryOptional(GeometryOptional geoOpt, bool transaction)
        {
            // A geometry optional groups geometries and files. Both branches write the same
            // children and differ only in whether the id is newly drawn or already stored.
            StructureRepository structRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRep = Locator.Resolve<FileRepository>();

            int id;

            if (geoOpt.ID == -1)
            {
                // New GeometryOptional node with sub-type 0. The id is stored on the object before
                // its information lists are saved.
                int newId = structRepo.CreateNewNode((int)NodeTypes.GeometryOptional, 0, string.Empty, transaction);
                geoOpt.ID = newId;
                structRepo.DeleteAllNodeLinks(geoOpt.ID, transaction);
                structRepo.SaveInformationList(geoOpt, transaction);
                structRepo.SaveLangDepInfoList(geoOpt, transaction);

                foreach (Geometry geo in geoOpt.Geometries)
                {
                    // geoID starts as the stored ID and is replaced by SaveGeometry's result
                    // unless the geometry is LinkOnly.
                    int geoID = geo.ID;
                    if (true != geo.LinkOnly)
                    {
                        geoID = SaveGeometry(geo, transaction);
                    }
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, geoID, TableNames.Node);
                }

                foreach (File file in geoOpt.Files)
                {
                    // Each file is inserted as a new record and linked under the optional.
                    file.ID = -1;
                    int fileGeoOpt = fileRep.SaveFile(file, transaction);
                    structRepo.CreateLinkIfNotExists(newId, TableNames.Node, fileGeoOpt, TableNames.Node);
                }

                return newId;
            }

            // Node links are dropped and then rebuilt from the current lists, so geometries or
            // files no longer in the object lose their link.
            id = geoOpt.ID;
            structRepo.DeleteAllNodeLinks(geoOpt.ID, transaction);
            structRepo.SaveInformationList(geoOpt, transaction);
            structRepo.SaveLangDepInfoList(geoOpt, transaction);

            foreach (Geometry geo in geoOpt.Geometries)
            {
                // LinkOnly geometries keep their stored id; all others are saved first, and the id
                // SaveGeometry returns is linked.
                int geoID = geo.ID;
                if (true != geo.LinkOnly)
                {
                    geoID = SaveGeometry(geo, transaction);
                }
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, geoID, TableNames.Node);
            }

            foreach (File file in geoOpt.Files)
            {
                // Files are inserted again as new records on each save of an existing optional.
                file.ID = -1;
                int fileGeoOpt = fileRep.SaveFile(file, transaction);
                structRepo.CreateLinkIfNotExists(id, TableNames.Node, fileGeoOpt, TableNames.Node);
            }

            return id;
        }

        /// <summary>
        /// saves a GeometryModification to the database.
        ///</summary>
        /// <param name="geoMod">GeometryModification-Object to save</param>
        /// <param name="axis">Number of the axis ( 1 = x .. 3 = z )</param>
        /// <param name="transaction"></param>
        public int SaveGeometryModification(GeometryModification geoMod, int axis, bool transaction)
        {
            // The axis column is written from the axis argument, not from geoMod.Axis. The callers
            // in this class pass 1, 2 or 3 according to whether the object sits in ModX, ModY or
            // ModZ.
            StructureRepository structRepo = Locator.Resolve<StructureRepository>();

            if (geoMod.ID == -1)
            {
                // The new id comes from GetNextFreeId for the GeometryModification table and is
                // written back to the object before the insert, so the caller's object holds the
                // id this method returns.
                int newId = structRepo.GetNextFreeId("GeometryModification", transaction);

                geoMod.ID = newId;

                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                    new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                // Parameters are added in the same order as the columns and [Name:] placeholders
                // of the INSERT.
                param.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, geoMod.ID));
                param.Add(new OleDatabaseCommandParameter("Axis", OleDbType.Integer, axis));
                param.Add(new OleDatabaseCommandParameter("MinAngle", OleDbType.Double, geoMod.MinAngle));
                param.Add(new OleDatabaseCommandParameter("MaxAngle", OleDbType.Double, geoMod.MaxAngle));
                param.Add(new OleDatabaseCommandParameter("Step", OleDbType.Double, geoMod.Step));
                param.Add(new OleDatabaseCommandParameter("DefaultAngle", OleDbType.Double, geoMod.DefaultAngle));
                param.Add(new OleDatabaseCommandParameter("BasicAngle", OleDbType.Double, geoMod.BasicAngle));
                param.Add(new OleDatabaseCommandParameter("Displacement", OleDbType.Double, geoMod.Displacement));
                param.Add(new OleDatabaseCommandParameter("MinDisplacement", OleDbType.Double, geoMod.MinDisplacement));
                param.Add(new OleDatabaseCommandParameter("MaxDisplacement", OleDbType.Double, geoMod.MaxDisplacement));

                // Exactly one affected row counts as success. Any other count throws, and at that
                // point geoMod.ID already holds the new id.
                if (ExecuteDBNonQuery("INSERT INTO GeometryModification (ID, Axis, MinAngle, MaxAngle, Step, DefaultAngle, BasicAngle, Displacement, MinDisplacement, MaxDisplacement) VALUES " +
                                      "([ID:], [Axis:], [MinAngle:], [MaxAngle:], [Step:], [DefaultAngle:], [BasicAngle:], [Displacement:], [MinDisplacement:], [MaxDisplacement:])", param, transaction) != 1)
                {
                    throw new Exception("Cannot save Geometry Modification");
                }
                else
                {
                    return newId;
                }
            }

            // Update path. ID is added last, after the nine SET values, matching its place in the
            // WHERE clause at the end of the statement.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param1 =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            param1.Add(new OleDatabaseCommandParameter("Axis", OleDbType.Integer, axis));
            param1.Add(new OleDatabaseCommandParameter("MinAngle", OleDbType.Double, geoMod.MinAngle));
            param1.Add(new OleDatabaseCommandParameter("MaxAngle", OleDbType.Double, geoMod.MaxAngle));
            param1.Add(new OleDatabaseCommandParameter("Step", OleDbType.Double, geoMod.Step));
            param1.Add(new OleDatabaseCommandParameter("DefaultAngle", OleDbType.Double, geoMod.DefaultAngle));
            param1.Add(new OleDatabaseCommandParameter("BasicAngle", OleDbType.Double, geoMod.BasicAngle));
            param1.Add(new OleDatabaseCommandParameter("Displacement", OleDbType.Double, geoMod.Displacement));
            param1.Add(new OleDatabaseCommandParameter("MinDisplacement", OleDbType.Double, geoMod.MinDisplacement));
            param1.Add(new OleDatabaseCommandParameter("MaxDisplacement", OleDbType.Double, geoMod.MaxDisplacement));
            param1.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, geoMod.ID));

            // An ID with no matching row gives zero affected rows, and the method throws instead
            // of inserting.
            if (ExecuteDBNonQuery("UPDATE GeometryModification SET Axis=[Axis:], MinAngle=[MinAngle:], MaxAngle=[MaxAngle:], Step=[Step:], DefaultAngle=[DefaultAngle:], BasicAngle=[BasicAngle:], Displacement=[Displacement:], MinDisplacement=[MinDisplacement:], MaxDisplacement=[MaxDisplacement:] WHERE ID=[ID:]", param1, transaction) != 1)
            {
                throw new Exception("Cannot update Geometry Modification");
            }

            return geoMod.ID;
        }

        /// <summary>
        /// saves a GeometryData to the database.
        ///</summary>
        /// <param name="geoData">GeometryData-Object to save</param>
        /// <param name="transaction"></param>
        public int SaveGeometryData(GeometryData geoData, bool transaction)
        {
            // Writes one row of the Geometry table: the shape, size, colour and flag values that
            // GetGeometryData reads back. The returned row id is what callers link under the node
            // with child table Geometry.
            var structRepo = Locator.Resolve<StructureRepository>();

            //Wenn Geometrie noch Id -1 hat, dann muss eine neue ID gezogen und ein neuer Datensatz eingefügt werden
            //Sonst wird der vorhandene Datensatz geupdatet
            if (geoData.ID == -1)
            {
                // A new row gets its id from GetNextFreeId for the Geometry table. The id is
                // assigned to geoData.ID before the insert, so the value returned matches the
                // inserted row.
                geoData.ID = structRepo.GetNextFreeId("Geometry", transaction);
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                    new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                // Ten parameters, one per INSERT column, added below in column order from ID to
                // Rotatable.
                OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("ID", OleDbType.Integer,
                    geoData.ID);
                OleDatabaseCommandParameter param2 = new OleDatabaseCommandParameter("GeometryTypeID", OleDbType.Integer,
                    geoData.GeometryTypeID);
                OleDatabaseCommandParameter param3 = new OleDatabaseCommandParameter("Shape2DID", OleDbType.Integer,
                    geoData.Shape2D);
                OleDatabaseCommandParameter param4 = new OleDatabaseCommandParameter("Shape3DID", OleDbType.Integer,
                    geoData.Shape3D);
                OleDatabaseCommandParameter param5 = new OleDatabaseCommandParameter("SizeX", OleDbType.Double,
                    geoData.SizeX);
                OleDatabaseCommandParameter param6 = new OleDatabaseCommandParameter("SizeY", OleDbType.Double,
                    geoData.SizeY);
                OleDatabaseCommandParameter param7 = new OleDatabaseCommandParameter("SizeZ", OleDbType.Double,
                    geoData.SizeZ);
                OleDatabaseCommandParameter param8 = new OleDatabaseCommandParameter("Color", OleDbType.Integer,
                    geoData.Color);
                OleDatabaseCommandParameter param9 = new OleDatabaseCommandParameter("IncludedInMeasurement",
                    OleDbType.Boolean, geoData.IncludedInMeasurement);
                OleDatabaseCommandParameter param10 = new OleDatabaseCommandParameter("Rotatable", OleDbType.Boolean,
                    geoData.Rotatable);
                param.Add(param1);
                param.Add(param2);
                param.Add(param3);
                param.Add(param4);
                param.Add(param5);
                param.Add(param6);
                param.Add(param7);
                param.Add(param8);
                param.Add(param9);

                param.Add(param10);
                // Any affected-row count other than one throws an Exception with no message.
                if (
                    ExecuteDBNonQuery(
                        "INSERT INTO Geometry (ID, GeometryTypeID, Shape2DID, Shape3DID, SizeX, SizeY, SizeZ, Color, IncludedInMeasurement, Rotatable) VALUES " +
                        "([ID:], [GeometryTypeID:], [Shape2DID:], [Shape3DID:], [SizeX:], [SizeY:], [SizeZ:], [Color:], [IncludedInMeasurement:], [Rotatable:])",
                        param, transaction) != 1)
                {
                    throw new Exception();
                }
                return geoData.ID;
            }
            // Update path: the nine SET values come first and ID comes last for the WHERE clause,
            // the same layout as SaveGeometryModification.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param11 =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            OleDatabaseCommandParameter param12 = new OleDatabaseCommandParameter("GeometryTypeID", OleDbType.Integer,
                geoData.GeometryTypeID);
            OleDatabaseCommandParameter param13 = new OleDatabaseCommandParameter("Shape2DID", OleDbType.Integer,
                geoData.Shape2D);
            OleDatabaseCommandParameter param14 = new OleDatabaseCommandParameter("Shape3DID", OleDbType.Integer,
                geoData.Shape3D);
            OleDatabaseCommandParameter param15 = new OleDatabaseCommandParameter("SizeX", OleDbType.Double,
                geoData.SizeX);
            OleDatabaseCommandParameter param16 = new OleDatabaseCommandParameter("SizeY", OleDbType.Double,
                geoData.SizeY);
            OleDatabaseCommandParameter param17 = new OleDatabaseCommandParameter("SizeZ", OleDbType.Double,
                geoData.SizeZ);
            OleDatabaseCommandParameter param18 = new OleDatabaseCommandParameter("Color", OleDbType.Integer,
                geoData.Color);
            OleDatabaseCommandParameter param19 = new OleDatabaseCommandParameter("IncludedInMeasurement",
                OleDbType.Boolean, geoData.IncludedInMeasurement);
            OleDatabaseCommandParameter param20 = new OleDatabaseCommandParameter("Rotatable", OleDbType.Boolean,
                geoData.Rotatable);
            OleDatabaseCommandParameter param21 = new OleDatabaseCommandParameter("ID", OleDbType.Integer,
                geoData.ID);
            param11.Add(param12);

            param11.Add(param13);
            param11.Add(param14);
            param11.Add(param15);
            param11.Add(param16);
            param11.Add(param17);
            param11.Add(param18);
            param11.Add(param19);
            param11.Add(param20);
            param11.Add(param21);

            // Zero affected rows, for example when geoData.ID has no Geometry row, throws.
            if (ExecuteDBNonQuery("UPDATE Geometry SET GeometryTypeID=[GeometryTypeID:], Shape2DID=[Shape2DID:], Shape3DID=[Shape3DID:], SizeX=[SizeX:], SizeY=[SizeY:], SizeZ=[SizeZ:], Color=[Color:], IncludedInMeasurement=[IncludedInMeasurement:], Rotatable=[Rotatable:] WHERE ID=[ID:]", param11, transaction) != 1)
            {
                throw new Exception("Update Article-Information failed");
            }

            return geoData.ID;
        }

        /// <summary>
        /// Checks if the geoHeightLEO already exists in the database and returns its Id,
        /// -1 if there id none.
        ///</summary>
        /// <param name="geoHeightLEO">GeometryHeightLEO-Object to check</param>
        /// <param name="transaction"></param>
        public int CheckGeometryHeightLEOInDB(GeometryHeightLEO geoHeightLEO, bool transaction)
        {
            // Looks up a record by value, not by id: all four heights must match exactly, compared
            // as stored doubles. When several rows match, only the first returned row's ID is
            // used. An empty result gives -1, which SaveGeometry reads as "insert a new row".
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("HeightC0", OleDbType.Double,
                geoHeightLEO.HeightC0);
            OleDatabaseCommandParameter param2 = new OleDatabaseCommandParameter("HeightC90", OleDbType.Double,
                geoHeightLEO.HeightC90);
            OleDatabaseCommandParameter param3 = new OleDatabaseCommandParameter("HeightC180", OleDbType.Double,
                geoHeightLEO.HeightC180);
            OleDatabaseCommandParameter param4 = new OleDatabaseCommandParameter("HeightC270", OleDbType.Double,
                geoHeightLEO.HeightC270);
            param.Add(param1);
            param.Add(param2);
            param.Add(param3);
            param.Add(param4);
            DataTable dT =
                ExecuteDBQuery("SELECT ID FROM GeometryHeightLightEmittingObject WHERE " +
                               "HeightC0=[HeightC0:] AND HeightC90=[HeightC90:] AND HeightC180=[HeightC180:] AND HeightC270=[HeightC270:]",
                    param, transaction);
            if (dT.Rows.Count > 0)
                return Convert.ToInt32(dT.Rows[0]["ID"]);
            return -1;

        }

        /// <summary>
        /// Saves a GeometryHeightLEO to the database and returns its Id.
        ///</summary>
        /// <param name="geoHeightData">GeometryHeightLEO-Object to save</param>
        /// <param name="transaction"></param>
        public int SaveGeometryHeightLEO(GeometryHeightLEO geoHeightData, bool transaction)
        {
            // Only an object with ID -1 is stored, and SaveGeometry sets that value before
            // calling. Any other ID throws without writing anything.
            var structuRepo = Locator.Resolve<StructureRepository>();
            if (geoHeightData.ID == -1)
            {
                //Neues Geometry-Objekt muss eingefügt werden -> neue Id ziehen
                geoHeightData.ID = structuRepo.GetNextFreeId("GeometryHeightLightEmittingObject", transaction);
                // Five parameters in column order, ID first, matching the placeholder order of the
                // INSERT.
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                    new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("ID", OleDbType.Integer,
                    geoHeightData.ID);
                OleDatabaseCommandParameter param2 = new OleDatabaseCommandParameter("HeightC0", OleDbType.Double,
                    geoHeightData.HeightC0);
                OleDatabaseCommandParameter param3 = new OleDatabaseCommandParameter("HeightC90", OleDbType.Double,
                    geoHeightData.HeightC90);
                OleDatabaseCommandParameter param4 = new OleDatabaseCommandParameter("HeightC180", OleDbType.Double,
                    geoHeightData.HeightC180);
                OleDatabaseCommandParameter param5 = new OleDatabaseCommandParameter("HeightC270", OleDbType.Double,
                    geoHeightData.HeightC270);
                param.Add(param1);
                param.Add(param2);
                param.Add(param3);
                param.Add(param4);
                param.Add(param5);
                // A result other than one affected row throws, so the caller never reaches its
                // link step.
                if (
                    ExecuteDBNonQuery(
                        "INSERT INTO GeometryHeightLightEmittingObject (ID, HeightC0, HeightC90, HeightC180, HeightC270) VALUES (" +
                        "[ID:], [HeightC0:], [HeightC90:], [HeightC180:], [HeightC270:])", param, transaction) != 1)
                {
                    throw new Exception();
                }
                return geoHeightData.ID;
            }
            else
            {
                //Geometry_Daten müssen geupdatet werden
                throw new Exception("GeometryHeightLEO-Update not implemented");
            }
        }

        /// <summary>
        /// Get all geometries that are available for the specified dialux-mounting-type AND GUIShape.
        /// </summary>
        /// <param name="dialuxMountingTypeID"></param>
        /// <param name="guiShapeID"></param>
        /// <param name="transaction"></param>
        public DataTable GetAvailableGeometries(int dialuxMountingTypeID, int guiShapeID, bool transaction)
        {
            // Returns the raw LuminaireTypeInformation rows that match both the mounting type and
            // the GUI shape. No geometry objects are built, and an empty table means no row has
            // that combination.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("MountingTypeID", OleDbType.Integer,
                dialuxMountingTypeID);
            OleDatabaseCommandParameter param2 = new OleDatabaseCommandParameter("GUIShapeID", OleDbType.Integer,
                guiShapeID);
            param.Add(param1);
            param.Add(param2);

            return
                ExecuteDBQuery("SELECT LuminaireTypeInformation.ID, LuminaireTypeInformation.MountingType, " +
                               "LuminaireTypeInformation.GUIShapeID, LuminaireTypeInformation.LumDistType, " +
                               "LuminaireTypeInformation.Shape3D, LuminaireTypeInformation.Shape2D, " +
                               "LuminaireTypeInformation.DataItemPosY, LuminaireTypeInformation.LeoPosX, " +
                               "LuminaireTypeInformation.LeoPosY, LuminaireTypeInformation.LeoPosZ, " +
                               "LuminaireTypeInformation.DefaultDistanceID, LuminaireTypeInformation.MountingHeightID, " +
                               "LuminaireTypeInformation.DataItemTextXID, LuminaireTypeInformation.DataItemTextYID, " +
                               "LuminaireTypeInformation.DataItemTextZID, LuminaireTypeInformation.LeoTextXID, " +
                               "LuminaireTypeInformation.LeoTextYID, LuminaireTypeInformation.LeoTextZID, " +
                               "LuminaireTypeInformation.Picture, LuminaireTypeInformation.Comment " +
                               "FROM LuminaireTypeInformation " +
                               "WHERE LuminaireTypeInformation.MountingType=[MountingTypeID:] AND LuminaireTypeInformation.GUIShapeID=[GUIShapeID:]", param, transaction);

        }

        /// <summary>
        /// Get GeometryValues for the specified GeometryID.
        /// </summary>
        /// <param name="geoID"></param>
        /// <param name="transaction"></param>
        public DataTable GetGeometryValues(int geoID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("GeoID", OleDbType.Integer, geoID);
            param.Add(param1);
            
            // The geoID argument is matched against LuminaireTypeInformation.ID, not against a
            // Node id. The column list is the same as in GetAvailableGeometries.
            return
            ExecuteDBQuery("SELECT LuminaireTypeInformation.ID, LuminaireTypeInformation.MountingType, " +
            "LuminaireTypeInformation.GUIShapeID, LuminaireTypeInformation.LumDistType, " +
            "LuminaireTypeInformation.Shape3D, LuminaireTypeInformation.Shape2D, " +
            "LuminaireTypeInformation.DataItemPosY, LuminaireTypeInformation.LeoPosX, " +
            "LuminaireTypeInformation.LeoPosY, LuminaireTypeInformation.LeoPosZ, " +
            "LuminaireTypeInformation.DefaultDistanceID, LuminaireTypeInformation.MountingHeightID, " +
            "LuminaireTypeInformation.DataItemTextXID, LuminaireTypeInformation.DataItemTextYID, " +
            "LuminaireTypeInformation.DataItemTextZID, LuminaireTypeInformation.LeoTextXID, " +
            "LuminaireTypeInformation.LeoTextYID, LuminaireTypeInformation.LeoTextZID, " +
            "LuminaireTypeInformation.Picture, LuminaireTypeInformation.Comment " +
            "FROM LuminaireTypeInformation " +
            "WHERE LuminaireTypeInformation.ID = [GeoID:]", param, transaction);

            }

        /// <summary>
        /// Get a Luminaire-Case geometry by Mounting-Type and contained 3d-Shape.
        /// </summary>
        /// <param name="mountingTypeID"></param>
        /// <param name="shape3DID"></param>
        /// <param name="transaction"></param>
        public DataTable GetLuminaireGeometry(int mountingTypeID, int shape3DID, bool transaction)
        {
            // Reads the GeometryValues table, not LuminaireTypeInformation. For a mounting-type
            // and 3D-shape pair, each row gives the 2D shape plus the enabled flags, PictureSet
            // and Recessed. The line breaks and spaces embedded in the SQL string are only
            // whitespace.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("MountingTypeID", OleDbType.Integer,
                mountingTypeID);
            OleDatabaseCommandParameter param2 = new OleDatabaseCommandParameter("Shape3DID", OleDbType.Integer,
                shape3DID);
            param.Add(param1);
            param.Add(param2);

            return
                ExecuteDBQuery("SELECT Shape2D, DefaultDistanceEnabled, MountingHeightEnabled,\r\n            " +
                               "DataItemWidthEnabled, DataItemLengthEnabled, DataItemHeightEnabled, LeoWidthEnabled, \r\n           " +
                               " LeoLengthEnabled, PictureSet, Recessed FROM GeometryValues \r\n          " +
                               "  WHERE MountingType=[MountingTypeID:] AND Shape3D=[Shape3DID:]", param, transaction);
        }

        /// <summary>
        /// Delete Geometry-Heights which are no longer in use.
        /// </summary>
        /// <param name="geoHeightLEOIDs"></param>
        /// <param name="transaction"></param>
        public void DeleteGeometryHeightLEO(List<int> geoHeightLEOIDs, bool transaction)
        {
            // An empty list returns without touching the database.
            if (geoHeightLEOIDs.Count > 0)
            {
                string idList = string.Empty;

                // Joins the ids into an IN list. For ids 3, 7 and 9 the loop builds "3,7,9,",
                // TrimEnd removes the last comma, and the statement becomes DELETE ... WHERE ID In
                // (3,7,9). The values are ints, so the text holds only digits, minus signs and
                // commas.
                foreach (int geoHeightLEOID in geoHeightLEOIDs)
                {
                    idList += geoHeightLEOID + ",";
                }

                idList = idList.TrimEnd(',');

                if (idList == string.Empty)
                    return;

                string deleteStatement = "DELETE FROM GeometryHeightLightEmittingObject WHERE ID In (" + idList + ")";
                // No parameter collection is passed, because the ids are already part of the
                // statement text. The affected-row count is not checked.
                ExecuteDBNonQuery(deleteStatement, null, transaction);
            }
        }

        /// <summary>
        /// Loads the GeometryModification with the specified ID.
        ///</summary>
        /// <param name="geometryModID">ID of the GeometryModification-Object</param>
        /// <param name="transaction"></param>
        public GeometryModification GetGeometryModification(int geometryModID, bool transaction)
        {
            // Returns null when no row has this id; GetGeometryModificationList skips such nulls.
            GeometryModification geoMod = null;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("GeoModID", OleDbType.Integer,
                geometryModID);
            param.Add(param1);
            DataTable dT =
                ExecuteDBQuery("SELECT GeometryModification.Axis, GeometryModification.MinAngle, GeometryModification.MaxAngle, GeometryModification.Step, GeometryModification.DefaultAngle, GeometryModification.BasicAngle, GeometryModification.Displacement, GeometryModification.MinDisplacement, GeometryModification.MaxDisplacement\r\n            " +
                               "FROM GeometryModification\r\n            WHERE GeometryModification.ID=[GeoModID:]",
                    param, transaction);
            if (dT.Rows.Count > 0)
            {
                // The stored Axis is read back here, and GetGeometryModificationList uses it to
                // choose between ModX, ModY and ModZ.
                geoMod = new GeometryModification
                {
                    ID = geometryModID,
                    Axis = Convert.ToInt32(dT.Rows[0]["Axis"]),
                    MaxAngle = Convert.ToDouble(dT.Rows[0]["MaxAngle"]),
                    MinAngle = Convert.ToDouble(dT.Rows[0]["MinAngle"]),
                    Step = Convert.ToDouble(dT.Rows[0]["Step"]),
                    DefaultAngle = Convert.ToDouble(dT.Rows[0]["DefaultAngle"]),
                    BasicAngle = Convert.ToDouble(dT.Rows[0]["BasicAngle"]),
                    Displacement = Convert.ToDouble(dT.Rows[0]["Displacement"])
                };

                // Only the two displacement limits are checked for NULL. When they are NULL, the
                // properties keep whatever value GeometryModification's constructor gave them. All
                // other columns are converted unconditionally.
                if (dT.Rows[0]["MinDisplacement"] != DBNull.Value)
                {
                    geoMod.MinDisplacement = Convert.ToDouble(dT.Rows[0]["MinDisplacement"]);
                }

                if (dT.Rows[0]["MaxDisplacement"] != DBNull.Value)
                {
                    geoMod.MaxDisplacement = Convert.ToDouble(dT.Rows[0]["MaxDisplacement"]);
                }
            }
            return geoMod;
        }

        /// <summary>
        /// Loads a list of all Geometries a catalog-node contains.
        ///</summary>
        /// <param name="nodeID">ID of Node</param> Like Luminare node or lightmeasurments node
        /// <param name="langID">ID of Language</param>
        /// <param name="transaction"></param>
        public List<Geometry> GetGeometryList(int nodeID, int langID, bool transaction)
        {
            // Builds the child geometry list of a node in two passes: Module children first, then
            // Geometry children, which are dispatched by sub-type. Modules, filters and lamps come
            // back LinkOnly, so a later save links them by id instead of writing them again.
            var repoStorage = Locator.Resolve<RepositoryStorage>();
            StructureRepository curStructRepository = Locator.Resolve<StructureRepository>();
            ModuleRepository curModuleRepository = Locator.Resolve<ModuleRepository>();
            LampRepository curLampRepository = Locator.Resolve<LampRepository>();
            FilterRepository curFilterRepository = Locator.Resolve<FilterRepository>();
            List<Geometry> geoList = new List<Geometry>();
            // GetSubNodes is asked for Module children, and the Type check below keeps only the
            // nodes whose type really is Module.
            List<Node> geoSubNodes = curStructRepository.GetSubNodes(nodeID, (int)NodeTypes.Module, transaction);
            foreach (Node curModuleSubNode in geoSubNodes)
            {
                if (curModuleSubNode.Type == NodeTypes.Module)
                {
                    Module curMod = curModuleRepository.GetModule(curModuleSubNode.Id, langID, transaction);
                    // LinkOnly makes SaveGeometryCombi and SaveGeometryOptional link the module by
                    // its id rather than save it.
                    curMod.LinkOnly = true;
                    geoList.Add(curMod);
                }
            }

            //Jetzt alle Geometry-Nodes holen
            geoSubNodes = curStructRepository.GetSubNodes(nodeID, (int)NodeTypes.Geometry, transaction);
            foreach (Node curGeoNode in geoSubNodes)
            {
                // Wurde schon geholt
                if (repoStorage.UseCatalogueCache && repoStorage.ObjectCache.ContainsKey(curGeoNode.Id))
                {
                    // A cache hit is returned before any type check and counted in
                    // ObjectCacheStats[0]. In this method only filters and lamps are put into the
                    // cache, counted in ObjectCacheStats[1], so every other sub-type is loaded
                    // again on each call.
                    geoList.Add((Geometry)repoStorage.ObjectCache.GetItem(curGeoNode.Id));
                    repoStorage.ObjectCacheStats[0]++;
                    continue;
                }

                if (curGeoNode.Type == NodeTypes.Geometry)
                {

                    // Each sub-type handled in the switch ends with continue, which moves the
                    // foreach to the next node. Any other sub-type falls through to the plain
                    // GetGeometry call below.
                    switch (curGeoNode.SubType)
                    {
                        // Filter-Geometrie (Filters eigener Typ, obwohl er vom StructType eine Geometrie ist)
                        case NodeSubTypes.FilterGeometry:
                            // When GetOnlyLdcInfos is set, filters are skipped entirely and
                            // nothing is cached for them.
                            if (repoStorage.GetOnlyLdcInfos)
                                continue;
                            Filter curFilter = curFilterRepository.GetFilter(curGeoNode.Id, transaction);
                            // Da es ein Baum angelegt wird, ist es überflüssig, die ganze Geometrie zu laden ... da es von hier aus auch nicht verändert werden kann,
                            // nur den "Link" holen, den Rest holen wir von Hand, damit auch SaveCatalogue schön funktioniert.
                            curFilter.LinkOnly = true;
                            geoList.Add(curFilter);
                            if (repoStorage.UseCatalogueCache)
                            {
                                repoStorage.ObjectCache.Add(curGeoNode.Id, curFilter);
                                repoStorage.ObjectCacheStats[1]++;
                            }
                            continue;
                        // Lampen-Geometrie (normale Geometrie, eigentlich auch eine Lampe)
                        case NodeSubTypes.LampGeometry:
                            {
                                // Lamps load through LampRepository, are marked LinkOnly and, when
                                // the cache is on, stored under their node id.
                                LampGeometry curLampGeo = curLampRepository.GetLamp(curGeoNode.Id, langID, transaction);
                                curLampGeo.LinkOnly = true;
                                geoList.Add(curLampGeo);
                                if (repoStorage.UseCatalogueCache)
                                {
                                    repoStorage.ObjectCache.Add(curGeoNode.Id, curLampGeo);
                                    repoStorage.ObjectCacheStats[1]++;
                                }
                            }
                            continue;
                        // Equipment-Geometrie
                        case NodeSubTypes.EquipmentGeometry:
                            {
                                // Equipment, photometric and luminaire-case geometries are loaded
                                // in full. They are not LinkOnly, not cached, and loaded whether
                                // or not GetOnlyLdcInfos is set.
                                Equipment equipGeometry = GetEquipmentGeometry(curGeoNode.Id, langID, transaction);
                                geoList.Add(equipGeometry);
                            }
                            continue;
                        // PhotometricSolidGeo
                        case NodeSubTypes.PhotometricGeometry:
                            {
                                PhotometricGeometry photoGeo = GetPhotometricGeometry(curGeoNode.Id, langID, transaction);
                                geoList.Add(photoGeo);
                            }
                            continue;
                        // Luminaire Case - like a driver with lightsource (SolidWorks)
                        case NodeSubTypes.LuminaireCaseGeometry:
                            {
                                // GetLuminaireCase also registers the loaded object in
                                // RepositoryStorage.TempIdTable.
                                Geometry luminaireCase = GetLuminaireCase(curGeoNode.Id, langID, transaction);
                                geoList.Add(luminaireCase);
                            }
                            continue;
                    }
                    // Sub-types not matched above are loaded as plain geometries, and only when
                    // GetOnlyLdcInfos is not set.
                    if (!repoStorage.GetOnlyLdcInfos)
                    {
                        // Luminare geometry
                        Geometry curGeo = GetGeometry(curGeoNode.Id, langID, transaction);
                        geoList.Add(curGeo);
                    }
                }
            }
            return geoList;
        }

        /// <summary>
        /// Loads a list of all GeometryCombis a catalog-node contains.
        ///</summary>
        /// <param name="nodeID">ID of Node</param> Like Luminare node or lightmeasurments node
        /// <param name="langID">ID of Language</param>
        /// <param name="transaction"></param>
        public List<GeometryCombi> GetGeometryCombiList(int nodeID, int langID, bool transaction)
        {
            // Loads every GeometryCombi child of the node in the order GetSubNodes returns them.
            // Each one loads its own children recursively through GetGeometryCombi.
            StructureRepository curStructRepository = Locator.Resolve<StructureRepository>();
            List<GeometryCombi> geoList = new List<GeometryCombi>();

            //Jetzt alle GeometryCombNodes holen
            List<Node> geoSubNodes = curStructRepository.GetSubNodes(nodeID, (int)NodeTypes.GeometryCombi, transaction);
            foreach (Node curGeoNode in geoSubNodes)
            {
                geoList.Add(GetGeometryCombi(curGeoNode.Id, langID, transaction));
            }
            return geoList;
        }

        /// <summary>
        /// Loads a list of all GeometryCombiOptionals a catalog-node contains.
        ///</summary>
        /// <param name="nodeID">ID of Node</param> Like Luminare node or lightmeasurments node
        /// <param name="langID">ID of Language</param>
        /// <param name="transaction"></param>
        public List<GeometryCombiOptional> GetGeometryCombiOptionalList(int nodeID, int langID, bool transaction)
        {
            // Same pattern for combi optionals. Each one loads its combis, which can in turn
            // contain further combi optionals.
            StructureRepository curStructRepository = Locator.Resolve<StructureRepository>();
            List<GeometryCombiOptional> geoList = new List<GeometryCombiOptional>();

            //Jetzt alle GeometryCombiOptional-Nodes holen
            List<Node> geoSubNodes = curStructRepository.GetSubNodes(nodeID, (int)NodeTypes.GeometryCombiOptional,
                transaction);
            foreach (Node curGeoNode in geoSubNodes)
            {
                geoList.Add(GetGeometryCombiOptional(curGeoNode.Id, langID, transaction));

            }
            return geoList;
        }

        /// <summary>
        /// Loads a list of all GeometryOptionals a catalog-node contains.
        ///</summary>
        /// <param name="nodeID">ID of Node</param> Like Luminare node or lightmeasurments node
        /// <param name="langID">ID of Language</param>
        /// <param name="transaction"></param>
        public List<GeometryOptional> GetGeometryOptionalList(int nodeID, int langID, bool transaction)
        {
            // Same pattern for geometry optionals; each GetGeometryOptional reads its geometries
            // through GetGeometryList.
            StructureRepository curStructRepository = Locator.Resolve<StructureRepository>();
            List<GeometryOptional> geoList = new List<GeometryOptional>();

            //Jetzt alle GeometryOptional-Nodes holen
            List<Node> geoSubNodes = curStructRepository.GetSubNodes(nodeID, (int)NodeTypes.GeometryOptional, transaction);
            foreach (Node curGeoNode in geoSubNodes)
            {
                geoList.Add(GetGeometryOptional(curGeoNode.Id, langID, transaction));

            }
            return geoList;
        }

        /// <summary>
        /// Loads the part name stored for the specified node.
        ///</summary>
        /// <param name="nodeID">ID of Node (Geometry-Node?)</param>
        /// <param name="transaction"></param>
        public string GetPartName(int nodeID, bool transaction)
        {
            // Returns an empty string when the node has no DialDefined information of type
            // SolidWorksPartName. Otherwise it returns the Content of the first matching row.
            string ret = string.Empty;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
           new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer,
                nodeID);
            OleDatabaseCommandParameter param2 = new OleDatabaseCommandParameter("InfoTypeID", OleDbType.Integer,
                (int)InformationTypes.SolidWorksPartName);
            param.Add(param1);
            param.Add(param2);
            DataTable dT =
                ExecuteDBQuery(
                    "SELECT Information.[Content]\r\n            FROM Node INNER JOIN (Information INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID) ON Node.ID = InformationLink.ParentID\r\n            WHERE (((Node.ID)=[NodeID:]) AND ((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoTypeID:]));",
                    param, transaction);
            // The cast expects Content to be a string; a DBNull value would raise
            // InvalidCastException.
            if (dT.Rows.Count > 0)
                ret = (string)dT.Rows[0]["Content"];
            return ret;
        }

        /// <summary>
        /// Loads a GeometryCombiOptional from the specified nodeID.
        ///</summary>
        /// <param name="nodeID">ID of Node (Geometry-Node?)</param>
        /// <param name="langID">ID of Language</param>
        /// <param name="transaction"></param>
        public GeometryCombiOptional GetGeometryCombiOptional(int nodeID, int langID, bool transaction)
        {
            StructureRepository curStructRepository = Locator.Resolve<StructureRepository>();
            // Fills only the ID, both information lists and the nested combis of the combi
            // optional.
            GeometryCombiOptional curGeometryCombiOptional = new GeometryCombiOptional
                {
                    ID = nodeID,
                    Infos = curStructRepository.GetInformationList(nodeID, transaction),
                    LangDepInfos =
                        curStructRepository.GetLanguageDependentInformationList(nodeID, langID, transaction),
                    GeometryCombis = GetGeometryCombiList(nodeID, langID, transaction)
                };
            return curGeometryCombiOptional;
        }

        /// <summary>
        /// Loads a GeometryOptional from the specified nodeID.
        ///</summary>
        /// <param name="nodeID">ID of Node (Geometry-Node?)</param>
        /// <param name="langID">ID of Language</param>
        /// <param name="transaction"></param>
        public GeometryOptional GetGeometryOptional(int nodeID, int langID, bool transaction)
        {
            StructureRepository curStructRepository = Locator.Resolve<StructureRepository>();
            // Geometries come from GetGeometryList, so any modules, filters and lamps inside the
            // optional are LinkOnly.
            GeometryOptional curGeometryOptional = new GeometryOptional
                {
                    ID = nodeID,
                    Infos = curStructRepository.GetInformationList(nodeID, transaction),
                    LangDepInfos =
                        curStructRepository.GetLanguageDependentInformationList(nodeID, langID, transaction),
                    Geometries = GetGeometryList(nodeID, langID, transaction)
                };
            return curGeometryOptional;
        }

        /// <summary>
        /// Loads a GeometryCombi from the specified nodeID.
        ///</summary>
        /// <param name="nodeID">ID of Node (Geometry-Combi-Node?)</param>
        /// <param name="langID">ID of Language</param>
        /// <param name="transaction"></param>
        public GeometryCombi GetGeometryCombi(int nodeID, int langID, bool transaction)
        {
            // Loads one combi together with its four child lists. GetGeometryCombiList recurses
            // into nested combis, so a deep tree is read depth first.
            var repoStorage = Locator.Resolve<RepositoryStorage>();
            StructureRepository curStructRepository = Locator.Resolve<StructureRepository>();
            GeometryCombi curGeometryCombi = new GeometryCombi();
            curGeometryCombi.ID = nodeID;
            curGeometryCombi.Infos = curStructRepository.GetInformationList(nodeID, transaction);
            // When GetOnlyLdcInfos is set, language-dependent infos are not read, and LangDepInfos
            // keeps the value GeometryCombi starts with.
            if (!repoStorage.GetOnlyLdcInfos)
            {
                curGeometryCombi.LangDepInfos =
                    curStructRepository.GetLanguageDependentInformationList(nodeID, langID, transaction);
            }
            // The child lists are read in the order nested combis, geometries, combi optionals,
            // optionals; each call queries the same nodeID for a different node type.
            curGeometryCombi.GeometryCombis = GetGeometryCombiList(nodeID, langID, transaction);
            curGeometryCombi.Geometries = GetGeometryList(nodeID, langID, transaction);
            curGeometryCombi.GeometryCombiOptionals = GetGeometryCombiOptionalList(nodeID, langID, transaction);
            curGeometryCombi.GeometryOptionals = GetGeometryOptionalList(nodeID, langID, transaction);
            return curGeometryCombi;
        }

        /// <summary>
        /// Loads a Equipment from the specified nodeID.
        ///</summary>
        /// <param name="nodeID">ID of Node</param>
        /// <param name="langID">ID of Language</param>
        /// <param name="transaction"></param>
        public Equipment GetEquipmentGeometry(int nodeID, int langID, bool transaction)
        {
            // Loads an Equipment node: its node type and sub-type, its GeometryData, both
            // information lists, its files and its modifiers.
            StructureRepository curStructRepository = Locator.Resolve<StructureRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();
            Equipment equipmentGeometry = new Equipment();
            equipmentGeometry.NodeType = curStructRepository.GetNodeTypeId(nodeID, transaction);
            equipmentGeometry.NodeSubType = curStructRepository.GetNodeSubTypeId(nodeID, transaction);
            // ID must be set before GetGeometryModificationList runs, because that method uses
            // geo.ID as the link parent when it looks up modifiers.
            equipmentGeometry.ID = nodeID;
            equipmentGeometry.GeoData = GetGeometryData(nodeID, transaction);
            equipmentGeometry.Infos = curStructRepository.GetInformationList(nodeID, transaction);
            equipmentGeometry.LangDepInfos = curStructRepository.GetLanguageDependentInformationList(nodeID, langID, transaction);
            equipmentGeometry.Files = fileRepo.GetFileList(nodeID, transaction);

            // ModX,-Y,-Z holen
            GetGeometryModificationList(equipmentGeometry, transaction);
            return equipmentGeometry;
        }
        
        /// <summary>
        /// Loads a Luminaire Case geometry from the specified nodeID.
        ///</summary>
        /// <param name="nodeID">ID of Node</param>
        /// <param name="langID">ID of Language</param>
        /// <param name="transaction"></param>
        public Geometry GetLuminaireCase(int nodeID, int langID, bool transaction)
        {
            // Loads a plain Geometry for a luminaire-case node and first registers it in
            // TempIdTable with a null value. If a DialDefined OriginalLuminaireID information
            // exists, its numeric content replaces that value, and the information is removed from
            // Infos.
            var repoStorage = Locator.Resolve<RepositoryStorage>();
            StructureRepository curStructRepository = Locator.Resolve<StructureRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();
            Geometry luminaireCase = new Geometry();
            luminaireCase.NodeType = curStructRepository.GetNodeTypeId(nodeID, transaction);
            luminaireCase.NodeSubType = curStructRepository.GetNodeSubTypeId(nodeID, transaction);
            luminaireCase.ID = nodeID;
            luminaireCase.GeoData = GetGeometryData(nodeID, transaction);
            luminaireCase.Infos = curStructRepository.GetInformationList(nodeID, transaction);
            luminaireCase.LangDepInfos = curStructRepository.GetLanguageDependentInformationList(nodeID, langID, transaction);
            luminaireCase.Files = fileRepo.GetFileList(nodeID, transaction);
            // ModX,-Y,-Z holen
            GetGeometryModificationList(luminaireCase, transaction);

            // Diese Id halten wir erstmal fest, bis SaveCatalogue verwendet wird und alle Lampen, LDCs, Luminaires usw. gespeichert und ihnen Ids zugewiesen wurden
            repoStorage.TempIdTable.Add(luminaireCase, null);

            // Evtl. eine OriginalLuminaireID holen

            if (luminaireCase.Infos.Count > 0)
            {
                // The loop runs from the end, so RemoveAt does not shift entries that are still to
                // be visited, and break stops after the first match found from the end. Example:
                // with Infos [a, b, c] and c matching, c's NumericContent is stored and Infos
                // becomes [a, b].
                for (int i = luminaireCase.Infos.Count - 1; i >= 0; i--)
                {
                    if (luminaireCase.Infos[i].DialDefined == 1 && luminaireCase.Infos[i].InformationTypeID == (int)InformationTypes.OriginalLuminaireID)
                    {
                        // NumericContent is cast to int before it is stored under the
                        // luminaireCase key, the same key added with null above.
                        int origLumID = (int)luminaireCase.Infos[i].NumericContent;
                        repoStorage.TempIdTable[luminaireCase] = origLumID;
                        luminaireCase.Infos.RemoveAt(i);
                        break;
                    }
                }
            }
            return luminaireCase;
        }

        /// <summary>
        /// Loads a geometry from the specified nodeID.
        ///</summary>
        /// <param name="nodeID">ID of Node</param>
        /// <param name="langID">ID of Language</param>
        /// <param name="transaction"></param>
        public Geometry GetGeometry(int nodeID, int langID, bool transaction)
        {
            // Plain geometry loader, used for the sub-types that GetGeometryList does not switch
            // on.
            StructureRepository curStructRepository = Locator.Resolve<StructureRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();
            Geometry geometry = new Geometry();
            geometry.ID = nodeID;
            geometry.NodeType = curStructRepository.GetNodeTypeId(nodeID, transaction);
            geometry.NodeSubType = curStructRepository.GetNodeSubTypeId(nodeID, transaction);
            geometry.GeoData = GetGeometryData(nodeID, transaction);
            geometry.Infos = curStructRepository.GetInformationList(nodeID, transaction);
            geometry.LangDepInfos = curStructRepository.GetLanguageDependentInformationList(nodeID, langID, transaction);
            geometry.Files = fileRepo.GetFileList(nodeID, transaction);
            // ModX,-Y,-Z holen
            GetGeometryModificationList(geometry, transaction);
            return geometry;
        }

        /// <summary>
        /// Loads a photometricgeometry from the specified nodeID.
        ///</summary>
        /// <param name="nodeID">ID of Node</param>
        /// <param name="langID">ID of Language</param>
        /// <param name="transaction"></param>
        public PhotometricGeometry GetPhotometricGeometry(int nodeID, int langID, bool transaction)
        {
            // Adds three things to the common geometry fields: photometry data from
            // LampRepository, the linked height record and the maintenance-factor records.
            // CHeights is null when there is no height link, and PhotometryMFs is an empty list
            // when there are no maintenance-factor links.
            StructureRepository curStructRepository = Locator.Resolve<StructureRepository>();
            LampRepository curLampRepository = Locator.Resolve<LampRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();
            PhotometricGeometry photometricGeometry = new PhotometricGeometry();
            photometricGeometry.ID = nodeID;
            photometricGeometry.NodeType = curStructRepository.GetNodeTypeId(nodeID, transaction);
            photometricGeometry.NodeSubType = curStructRepository.GetNodeSubTypeId(nodeID, transaction);
            photometricGeometry.GeoData = GetGeometryData(nodeID, transaction);
            photometricGeometry.Infos = curStructRepository.GetInformationList(nodeID, transaction);
            photometricGeometry.LangDepInfos = curStructRepository.GetLanguageDependentInformationList(nodeID, langID, transaction);
            photometricGeometry.PhotoData = curLampRepository.GetPhotoData(nodeID, transaction);
            photometricGeometry.Files = fileRepo.GetFileList(nodeID, transaction);
            photometricGeometry.CHeights = GetGeometryHeightLEO(nodeID, transaction);
            // PhotometricMF
            photometricGeometry.PhotometryMFs = GetPhotometryMFList(nodeID, transaction);
            // ModX,-Y,-Z holen
            GetGeometryModificationList(photometricGeometry, transaction);
            return photometricGeometry;
        }

        /// <summary>
        /// Loads a geometry height LEO from the specified geometry-id.
        ///</summary>
        /// <param name="nodeID">ID of the geometry</param>
        /// <param name="transaction"></param>
        private GeometryHeightLEO GetGeometryHeightLEO(int nodeID, bool transaction)
        {
            // Follows the Link table from the node to a GeometryHeightLightEmittingObject row, the
            // kind of link SaveGeometry writes. Only the first linked row is used, and null is
            // returned when there is none.
            GeometryHeightLEO geometryHeightLEO = null;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer,
                nodeID);
            OleDatabaseCommandParameter param2 = new OleDatabaseCommandParameter("GeoHeightLEO", OleDbType.Integer,
                (int)TableNames.GeometryHeightLightEmittingObject);
            param.Add(param1);
            param.Add(param2);
            DataTable dT =
                ExecuteDBQuery(
                    "SELECT GeometryHeightLightEmittingObject.ID, GeometryHeightLightEmittingObject.HeightC0, GeometryHeightLightEmittingObject.HeightC90, GeometryHeightLightEmittingObject.HeightC180, GeometryHeightLightEmittingObject.HeightC270\r\n            FROM Link INNER JOIN GeometryHeightLightEmittingObject ON Link.ChildID = GeometryHeightLightEmittingObject.ID\r\n            WHERE Link.ParentID=[NodeID:] AND Link.ChildTableNameID=[GeoHeightLEO:]",
                    param, transaction);
            if (dT.Rows.Count > 0)
            {
                geometryHeightLEO = new GeometryHeightLEO();
                geometryHeightLEO.ID = Convert.ToInt32(dT.Rows[0]["ID"]);
                geometryHeightLEO.HeightC0 = Convert.ToDouble(dT.Rows[0]["HeightC0"]);
                geometryHeightLEO.HeightC90 = Convert.ToDouble(dT.Rows[0]["HeightC90"]);
                geometryHeightLEO.HeightC180 = Convert.ToDouble(dT.Rows[0]["HeightC180"]);
                geometryHeightLEO.HeightC270 = Convert.ToDouble(dT.Rows[0]["HeightC270"]);
            }
            return geometryHeightLEO;

        }

        /// <summary>
        /// Loads a PhotometryMFList from the specified geometry-id.
        ///</summary>
        /// <param name="nodeID">ID of the geometry</param>
        /// <param name="transaction"></param>
        private List<PhotometryMF> GetPhotometryMFList(int nodeID, bool transaction)
        {
            // Reads every LightEmittingObjMF link of the node and loads each record. Ids whose row
            // no longer exists are left out, so the list can be shorter than the number of links.
            List<PhotometryMF> geopMFList = new List<PhotometryMF>();
            int parentID = nodeID;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer,
                parentID);
            OleDatabaseCommandParameter param2 = new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer,
                (int)TableNames.LightEmittingObjMF);
            param.Add(param1);
            param.Add(param2);
            DataTable dT =
                ExecuteDBQuery(
                    "SELECT Link.ChildID\r\n            FROM Link\r\n            WHERE Link.ParentID=[NodeID:] AND Link.ChildTableNameID=[TableNameID:]",
                    param, transaction);
            int count = dT.Rows.Count;
            for (int i = 0; i < count; i++)
            {
                int geoMFID = Convert.ToInt32(dT.Rows[i]["ChildID"]);
                PhotometryMF photoMF = GetPhotometryMF(geoMFID, transaction);
                if (photoMF != null)
                    geopMFList.Add(photoMF);
            }
            return geopMFList;
        }

        /// <summary>
        /// Loads a PhotometryMF from the specified geometry-mf-id.
        ///</summary>
        /// <param name="photoMFID">ID of the PhotometryMF</param>
        /// <param name="transaction"></param>
        private PhotometryMF GetPhotometryMF(int photoMFID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("ID", OleDbType.Integer,
                photoMFID);
            param.Add(param1);
            DataTable dT =
                ExecuteDBQuery(
                    "SELECT MaintenanceInterval, MaintenanceFactorVeryClean, MaintenanceFactorClean, MaintenanceFactorNormal, MaintenanceFactorDirty FROM LightEmittingObjMF WHERE ID=[ID:]",
                    param, transaction);
            if (dT.Rows.Count > 0)
            {
                double maintenanceInterval = Convert.ToDouble(dT.Rows[0]["MaintenanceInterval"]);
                double mFVeryClean = Convert.ToDouble(dT.Rows[0]["MaintenanceFactorVeryClean"]);
                double mFClean = Convert.ToDouble(dT.Rows[0]["MaintenanceFactorClean"]);
                double mFNormal = Convert.ToDouble(dT.Rows[0]["MaintenanceFactorNormal"]);
                double mFDirty = Convert.ToDouble(dT.Rows[0]["MaintenanceFactorDirty"]);
                return new PhotometryMF
                {
                    ID = photoMFID,
                    MaintenanceInterval = maintenanceInterval,
                    MFVeryClean = mFVeryClean,
                    MFClean = mFClean,
                    MFNormal = mFNormal,
                    MFDirty = mFDirty
                };
            }
            return null;
        }

        /// <summary>
        /// Loads all GeometryModifications and adds them to the geometry.
        ///</summary>
        /// <param name="geo">Geometry</param>
        /// <param name="transaction"></param>
        public void GetGeometryModificationList(Geometry geo, bool transaction)
        {
            // Reads every GeometryModification link of geo.ID and puts each loaded modifier on the
            // property matching its stored Axis. ModX, ModY and ModZ are only ever assigned here,
            // never cleared.
            int parentID = geo.ID;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer,
                parentID);
            OleDatabaseCommandParameter param2 = new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer,
                (int)TableNames.GeometryModification);
            param.Add(param1);
            param.Add(param2);
            DataTable dT =
                ExecuteDBQuery(
                    "SELECT Link.ChildID\r\n            FROM Link\r\n            WHERE Link.ParentID=[NodeID:] AND Link.ChildTableNameID=[TableNameID:]",
                    param, transaction);
            int count = dT.Rows.Count;

            for (int i = 0; i < count; i++)
            {
                int geoModID = Convert.ToInt32(dT.Rows[i]["ChildID"]);
                GeometryModification geoMod = GetGeometryModification(geoModID, transaction);

                // GeoModifier zum entsprechenden Tag x,y,z hinzufügen
                if (null != geoMod)
                {
                    // Axis values other than 1, 2 or 3 are ignored. If two linked modifiers share
                    // an axis, the one from the later row wins.
                    if (geoMod.Axis == 1)
                    {
                        geo.ModX = geoMod;
                    }
                    if (geoMod.Axis == 2)
                    {
                        geo.ModY = geoMod;
                    }
                    if (geoMod.Axis == 3)
                    {
                        geo.ModZ = geoMod;
                    }
                }
            }
        }

        /// <summary>
        /// LOades geometry data from the specifid nodeID.
        ///</summary>
        /// <param name="nodeID">ID of the geometry</param>
        /// <param name="transaction"></param>
        public GeometryData GetGeometryData(int nodeID, bool transaction)
        {
            // Finds the Geometry row linked to the node with child table Geometry and maps its
            // columns. Returns null when there is no such link; if there are several, only the
            // first row is used.
            GeometryData geoData = null;
            string query =
                "SELECT Geometry.ID AS GeometryDataID, Geometry.Shape2DID, Geometry.Shape3DID, Geometry.SizeX, Geometry.SizeY, Geometry.SizeZ, Geometry.Color, Geometry.IncludedInMeasurement, Geometry.Rotatable\r\n            FROM (Node INNER JOIN Link ON (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID)) INNER JOIN Geometry ON Link.ChildID = Geometry.ID\r\n            WHERE Node.ID=[NodeID:] AND Link.ChildTableNameID=[GeometryTableName:]";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID);
            OleDatabaseCommandParameter param2 = new OleDatabaseCommandParameter("GeometryTableName", OleDbType.Integer, (int)TableNames.Geometry);
            param.Add(param1);
            param.Add(param2);

            DataTable dT = ExecuteDBQuery(query, param, transaction);
            if (dT.Rows.Count > 0)
            {
                geoData = new GeometryData();
                // The id column is selected under the alias GeometryDataID, so it has to be read
                // by that name.
                geoData.ID = Convert.ToInt32(dT.Rows[0]["GeometryDataID"]);
                geoData.Shape2D = Convert.ToInt32(dT.Rows[0]["Shape2DID"]);
                geoData.Shape3D = Convert.ToInt32(dT.Rows[0]["Shape3DID"]);
                geoData.SizeX = Convert.ToDouble(dT.Rows[0]["SizeX"]);
                geoData.SizeY = Convert.ToDouble(dT.Rows[0]["SizeY"]);
                geoData.SizeZ = Convert.ToDouble(dT.Rows[0]["SizeZ"]);
                geoData.Color = Convert.ToInt32(dT.Rows[0]["Color"]);
                // The two flags are cast directly to bool, so these columns must come back as
                // booleans; the numeric columns go through Convert instead.
                geoData.IncludedInMeasurement = (bool)dT.Rows[0]["IncludedInMeasurement"];
                geoData.Rotatable = (bool)dT.Rows[0]["Rotatable"];
            }
            return geoData;

        }

        /// <summary>
        /// Loads the 3DShape-Name from the specified shape-id.
        ///</summary>
        /// <param name="shapeID">ID of the Shape</param>
        /// <param name="langID">Id of the language-Id</param>
        /// <param name="transaction"></param>
        public string GetShape3DName(int shapeID, int langID, bool transaction)
        {
            // Shape labels are stored per language. The row must match both the shape id and the
            // language id; otherwise an empty string is returned.
            string retVal = string.Empty;

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            OleDatabaseCommandParameter param1 = new OleDatabaseCommandParameter("ShapeID", OleDbType.Integer,
                shapeID);
            OleDatabaseCommandParameter param2 = new OleDatabaseCommandParameter("LangID", OleDbType.Integer,
                langID);
            param.Add(param1);
            param.Add(param2);

            DataTable shapeT =
                ExecuteDBQuery("SELECT Label FROM Shape3D WHERE ID=[ShapeID:] AND LanguageID=[LangID:] ", param,
                    transaction);

            if (shapeT.Rows.Count > 0)
                retVal = (string)shapeT.Rows[0]["Label"];
            return retVal;
        }

        /// <summary>
        /// Gets all shapes sorted by ID from LightingTool DB.
        ///</summary>
        /// <param name="langID"></param>
        /// <param name="transaction"></param>
        public List<Item> GetShapeList(int langID, bool transaction)
        {
            // Returns one Item per Shape3D row for the language, ordered by ID. A language with no
            // labels yields an empty list.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> {
                    new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID)
                };

            DataTable shapeT =
            ExecuteDBQuery("SELECT ID, Label FROM Shape3D WHERE LanguageID=[LangID:] ORDER BY ID", param, transaction);
            List<Item> items = new List<Item>();
            int count = shapeT.Rows.Count;
            for (int i = 0; i < count; i++)
            {
                int id = Convert.ToInt32(shapeT.Rows[i]["ID"]);
                string name = (string)shapeT.Rows[i]["Label"];
                Item curShape = new Item(id, name);
                items.Add(curShape);
            }
            return items;
        }

        /// <summary>
        /// Returns a collection of Tuples [PhotometricGeometryID, PhotometricFileNodeID] for all photometric geometries whose
        /// photometry is registered as absolute.
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public IEnumerable<Tuple<int, int>> GetAbsoluteGeometryPhotometryIDs(bool transaction)
        {
            // An empty parameter collection is passed because the query has no placeholders; every
            // filter value is a literal in the statement.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

            // Starts at LampData rows flagged IsAbsolutePhotometry and follows Link to the
            // record's parent. From there it climbs two NodeLink levels, to Node and then Node_1,
            // then descends to Node_1's child Node_2 and Node_2's child Node_3. Each level is held
            // to fixed node type and sub-type ids. Each row pairs Node_2's id with Node_3's id.
            DataTable dT =
                ExecuteDBQuery(
                #region Statement
"SELECT Node_2.ID AS PhotometricGeometryID, Node_3.ID AS PhotometricFileNodeID FROM ((((((((LampData INNER JOIN Link ON LampData.ID = Link.ChildID) INNER JOIN NodeLink ON Link.ParentID = NodeLink.ChildID) INNER JOIN Node ON NodeLink.ParentID = Node.ID) INNER JOIN NodeLink AS NodeLink_1 ON Node.ID = NodeLink_1.ChildID) INNER JOIN Node AS Node_1 ON NodeLink_1.ParentID = Node_1.ID) INNER JOIN NodeLink AS NodeLink_2 ON Node_1.ID = NodeLink_2.ParentID) INNER JOIN Node AS Node_2 ON NodeLink_2.ChildID = Node_2.ID) INNER JOIN NodeLink AS NodeLink_3 ON Node_2.ID = NodeLink_3.ParentID) INNER JOIN Node AS Node_3 ON NodeLink_3.ChildID = Node_3.ID WHERE (((LampData.IsAbsolutePhotometry)=1) AND ((Link.ChildTableNameID)=12) AND ((Node.NodeTypeID)=2) AND ((Node_1.NodeTypeID)=2) AND ((Node_2.NodeTypeID)=1) AND ((Node_2.NodeSubTypeID)=3) AND ((Node_3.NodeTypeID)=5) AND ((Node_3.NodeSubTypeID)=3));"
                #endregion
                    , param, transaction);

            if (dT.Rows.Count > 0)
            {
                // Both columns are unboxed with (int), so they must hold Int32 values. ToList
                // materialises the tuples at once, so the DataTable is not read lazily later.
                IEnumerable<Tuple<int, int>> retVal = dT.Rows.Cast<DataRow>().Select(row => new Tuple<int, int>((int) row[0], (int) row[1])).ToList();

                return retVal;
            }
            else
            {
                // When nothing matches, the method returns an empty sequence rather than null.
                return Enumerable.Empty<Tuple<int, int>>();
            }
        }
    } // GeometryRepository
}
