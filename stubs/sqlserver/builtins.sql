-- Stand-ins for the SQL Server built-ins that the library's SQL calls, for the PostgreSQL that
-- replaces SQL Server here. Loaded into the database by ./start (as the server's superuser).
-- Each answers from the running PostgreSQL server.

-- ISNULL(a, b): a, or b where a is NULL.
CREATE FUNCTION isnull(anycompatible, anycompatible) RETURNS anycompatible
    LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE($1, $2)';

-- String concatenation with +.
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);

-- SQL Server converts a text compared with a date to a date.
CREATE CAST (text AS date) WITH INOUT AS IMPLICIT;

-- SERVERPROPERTY('productversion' | 'edition').
CREATE FUNCTION serverproperty(text) RETURNS text LANGUAGE sql STABLE AS $$
    SELECT CASE lower($1)
        WHEN 'productversion' THEN split_part(current_setting('server_version'), ' ', 1)
        WHEN 'edition' THEN split_part(version(), ',', 1)
    END $$;

-- DATABASEPROPERTYEX(name, 'STATUS'): ONLINE for a database that exists, else NULL.
CREATE FUNCTION databasepropertyex(text, text) RETURNS text LANGUAGE sql STABLE AS $$
    SELECT 'ONLINE' FROM pg_database WHERE datname = $1 AND upper($2) = 'STATUS' $$;

-- DB_NAME(database_id).
CREATE FUNCTION db_name(integer) RETURNS text LANGUAGE sql STABLE AS $$
    SELECT datname::text FROM pg_database WHERE oid = $1 $$;

-- sys.master_files: each database's data (type 0, ROWS) and the server's write-ahead log
-- (type 1, LOG), sizes in 8 KB pages. type_desc compares without case, as on SQL Server.
CREATE SCHEMA sys;
CREATE COLLATION sys.ci (provider = icu, locale = 'und-u-ks-level2', deterministic = false);
CREATE VIEW sys.master_files AS
    SELECT oid::integer AS database_id, 0 AS type, 'ROWS' COLLATE sys.ci AS type_desc,
           (pg_database_size(oid) / 8192)::integer AS size
    FROM pg_database
    UNION ALL
    SELECT d.oid::integer, 1, 'LOG' COLLATE sys.ci,
           (SELECT sum(size) / 8192 FROM pg_ls_waldir())::integer
    FROM pg_database d;
GRANT USAGE ON SCHEMA sys TO PUBLIC;
GRANT SELECT ON sys.master_files TO PUBLIC;
