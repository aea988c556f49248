// Stand-in for a MongoDB server, which can't be had here: listens on localhost, keeps its collections
// in memory and answers over MongoDB's wire protocol what MongoDB.Driver sends for the MTBA panel's store:
// the handshake, insert, find (filter, skip, limit) and the aggregate that counts documents.
// Filters: equality, $gte and $lte, compared as BSON values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoServer
{
    /// <summary>
    /// Serves each connection on its own background thread, answering every request, OP_QUERY or
    /// else read as OP_MSG, with one reply whose responseTo is the request's id; all connections
    /// share the collections, keyed by database and collection name, under one lock.
    /// </summary>
    public class MongoServer
    {
        private const int OpReply = 1;
        private const int OpQuery = 2004;
        private const int OpMsg = 2013;

        private readonly Dictionary<string, List<BsonDocument>> _collections = new Dictionary<string, List<BsonDocument>>();
        private readonly TcpListener _listener;

        public MongoServer(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 27017;
            new MongoServer(port).Start();
            Console.WriteLine("MongoDB stand-in listening on localhost:" + port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new BinaryReader(stream);
                try
                {
                    while (true)
                    {
                        int length = reader.ReadInt32();
                        int requestId = reader.ReadInt32();
                        reader.ReadInt32();
                        int opCode = reader.ReadInt32();
                        var body = new BinaryReader(new MemoryStream(reader.ReadBytes(length - 16)));
                        var reply = new MemoryStream();
                        var writer = new BinaryWriter(reply);
                        if (opCode == OpQuery)
                        {
                            body.ReadInt32();
                            while (body.ReadByte() != 0)
                            {
                            }
                            body.ReadInt32();
                            body.ReadInt32();
                            writer.Write(0);
                            writer.Write(0L);
                            writer.Write(0);
                            writer.Write(1);
                            writer.Write(Run(ReadDocument(body)).ToBson());
                        }
                        else
                        {
                            body.ReadUInt32();
                            writer.Write(0);
                            writer.Write((byte)0);
                            writer.Write(Run(ReadSections(body)).ToBson());
                        }
                        var header = new BinaryWriter(stream);
                        header.Write((int)reply.Length + 16);
                        header.Write(requestId);
                        header.Write(requestId);
                        header.Write(opCode == OpQuery ? OpReply : OpMsg);
                        header.Write(reply.ToArray());
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static BsonDocument ReadDocument(BinaryReader reader)
        {
            int size = reader.ReadInt32();
            reader.BaseStream.Position -= 4;
            return BsonSerializer.Deserialize<BsonDocument>(reader.ReadBytes(size));
        }

        /// <summary>
        /// The command of a kind-0 section, with each kind-1 section added to it as an array under its name.
        /// </summary>
        private static BsonDocument ReadSections(BinaryReader reader)
        {
            BsonDocument command = null;
            var sequences = new List<BsonElement>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                if (reader.ReadByte() == 0)
                {
                    command = ReadDocument(reader);
                    continue;
                }
                long end = reader.BaseStream.Position + reader.ReadInt32();
                var name = new StringBuilder();
                for (char c; (c = (char)reader.ReadByte()) != 0;)
                {
                    name.Append(c);
                }
                var documents = new BsonArray();
                while (reader.BaseStream.Position < end)
                {
                    documents.Add(ReadDocument(reader));
                }
                sequences.Add(new BsonElement(name.ToString(), documents));
            }
            command.AddRange(sequences);
            return command;
        }

        private BsonDocument Run(BsonDocument command)
        {
            string name = command.GetElement(0).Name;
            string ns = command.GetValue("$db", "admin").AsString + "." + command[0];
            try
            {
                switch (name)
                {
                    case "hello":
                    case "isMaster":
                    case "ismaster":
                        // Fixed limits and wire versions, and a claim to be primary, where a real
                        // server reports its own.
                        return new BsonDocument
                        {
                            { "ismaster", true },
                            { "maxBsonObjectSize", 16 * 1024 * 1024 },
                            { "maxMessageSizeBytes", 48000000 },
                            { "maxWriteBatchSize", 100000 },
                            { "localTime", DateTime.UtcNow },
                            { "minWireVersion", 0 },
                            { "maxWireVersion", 17 },
                            { "ok", 1 },
                        };
                    case "insert":
                        var documents = command["documents"].AsBsonArray.Select(d => d.AsBsonDocument).ToList();
                        lock (_collections)
                        {
                            // Stored as sent: a real server adds an _id to documents lacking one,
                            // this stub does not.
                            Collection(ns).AddRange(documents);
                        }
                        return new BsonDocument { { "n", documents.Count }, { "ok", 1 } };
                    case "find":
                        var found = Select(ns, command.GetValue("filter", new BsonDocument()).AsBsonDocument)
                            .Skip(command.GetValue("skip", 0).ToInt32());
                        if (command.Contains("limit"))
                        {
                            found = found.Take(Math.Abs(command["limit"].ToInt32()));
                        }
                        return Cursor(ns, found);
                    case "aggregate":
                        return Cursor(ns, Aggregate(ns, command["pipeline"].AsBsonArray));
                    default:
                        // Unknown commands do nothing and answer ok: 1, where a real server
                        // replies with an error.
                        return new BsonDocument("ok", 1);
                }
            }
            catch (NotSupportedException e)
            {
                return new BsonDocument { { "ok", 0 }, { "errmsg", e.Message }, { "code", 2 } };
            }
        }

        private List<BsonDocument> Collection(string ns)
        {
            List<BsonDocument> collection;
            if (!_collections.TryGetValue(ns, out collection))
            {
                collection = _collections[ns] = new List<BsonDocument>();
            }
            return collection;
        }

        private IEnumerable<BsonDocument> Select(string ns, BsonDocument filter)
        {
            lock (_collections)
            {
                return Collection(ns).Where(d => Matches(d, filter)).ToList();
            }
        }

        /// <summary>
        /// [$match, $group] as CountDocuments sends it: the group's _id and the count of the matched documents.
        /// </summary>
        private IEnumerable<BsonDocument> Aggregate(string ns, BsonArray pipeline)
        {
            IEnumerable<BsonDocument> documents = Select(ns, new BsonDocument());
            foreach (BsonDocument stage in pipeline)
            {
                var spec = stage[0];
                switch (stage.GetElement(0).Name)
                {
                    case "$match":
                        documents = documents.Where(d => Matches(d, spec.AsBsonDocument)).ToList();
                        break;
                    // Counts the documents whatever accumulator is named and stores the count
                    // under the spec's second field, where a real $group evaluates the
                    // accumulator.
                    case "$group":
                        int count = documents.Count();
                        documents = count == 0 ? new BsonDocument[0] : new[]
                        {
                            new BsonDocument { { "_id", spec["_id"] }, { spec.AsBsonDocument.GetElement(1).Name, count } }
                        };
                        break;
                    default:
                        throw new NotSupportedException("unsupported stage " + stage.GetElement(0).Name);
                }
            }
            return documents;
        }

        private static bool Matches(BsonDocument document, BsonDocument filter)
        {
            foreach (var condition in filter)
            {
                BsonValue value;
                if (!document.TryGetValue(condition.Name, out value))
                {
                    // A missing field fails the condition, while a real server lets {field: null}
                    // match documents without the field.
                    return false;
                }
                var operators = condition.Value as BsonDocument;
                if (operators == null || !operators.Names.All(n => n.StartsWith("$")))
                {
                    if (!value.Equals(condition.Value))
                    {
                        return false;
                    }
                    continue;
                }
                foreach (var op in operators)
                {
                    int order = value.CompareTo(op.Value);
                    switch (op.Name)
                    {
                        case "$gte":
                            if (order < 0)
                            {
                                return false;
                            }
                            break;
                        case "$lte":
                            if (order > 0)
                            {
                                return false;
                            }
                            break;
                        default:
                            throw new NotSupportedException("unsupported operator " + op.Name);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Cursor id 0 returns all results in the first batch with no getMore, where a real server
        /// may split a large result across batches.
        /// </summary>
        private static BsonDocument Cursor(string ns, IEnumerable<BsonDocument> batch)
        {
            return new BsonDocument
            {
                { "cursor", new BsonDocument { { "firstBatch", new BsonArray(batch) }, { "id", 0L }, { "ns", ns } } },
                { "ok", 1 },
            };
        }
    }
}
