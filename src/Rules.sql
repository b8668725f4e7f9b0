-- The Rules component's schema: policies hold rules, rules hold actions. Running it again makes
-- the tables anew.
DROP TABLE IF EXISTS actions;
DROP TABLE IF EXISTS rules;
DROP TABLE IF EXISTS policies;

CREATE TABLE policies (
    id INTEGER PRIMARY KEY,
    name TEXT NOT NULL,
    context TEXT NOT NULL,
    criteria TEXT,
    matching_ordinal INTEGER NOT NULL,
    is_active INTEGER NOT NULL,
    last_modified_date TEXT NOT NULL
);

CREATE TABLE rules (
    id INTEGER PRIMARY KEY,
    policy_id INTEGER NOT NULL REFERENCES policies (id),
    name TEXT NOT NULL,
    is_enabled INTEGER NOT NULL
);

CREATE TABLE actions (
    id INTEGER PRIMARY KEY,
    rule_id INTEGER NOT NULL REFERENCES rules (id),
    name TEXT NOT NULL,
    is_enabled INTEGER NOT NULL
);
